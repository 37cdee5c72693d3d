/*
 * Builds the data template for arrow board entries on the shift docket page, creating the views in
 * code instead of XAML. Each entry stacks a Type and Rego label pair, an After Care button, a
 * matching confirmation label and a separator. Styles and the converter are looked up by resource
 * key, and the bindings use paths relative to each item's binding context.
 */
using CommunityToolkit.Maui.Core.Extensions;
using SkiaSharp;
using Syncfusion.Maui.PdfViewer;
using DorraNor.ViewModels.Shift;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocket : ContentPage
{
    // arrow board item template
    private DataTemplate CreateArrowBoardItemTemplate()
    {
        // The factory lambda runs for each item view the list creates, so each entry gets its own
        // controls, bound to that item's ShiftDocketArrowBoardViewModel.
        return new DataTemplate(() =>
        {
            var itemLayout = new VerticalStackLayout
            {
                Style = FindResource("sl-listitem") as Style
            };

            var typeTitle = new Label
            {
                Text = "Type",
                Style = FindResource("dt") as Style
            };
            itemLayout.Children.Add(typeTitle);

            var typeValue = new Label
            {
                Style = FindResource("dd") as Style,
                Margin = new Thickness(0, 0, 0, 10)
            };
            // The nameof path follows renames of the view model property at compile time.
            typeValue.SetBinding(Label.TextProperty, nameof(ShiftDocketArrowBoardViewModel.ArrowBoardType));
            itemLayout.Children.Add(typeValue);

            var regoTitle = new Label
            {
                Text = "Rego",
                Style = FindResource("dt") as Style
            };
            itemLayout.Children.Add(regoTitle);

            var regoValue = new Label
            {
                Style = FindResource("dd") as Style,
                Margin = new Thickness(0, 0, 0, 10)
            };
            regoValue.SetBinding(Label.TextProperty, nameof(ShiftDocketArrowBoardViewModel.Rego));
            itemLayout.Children.Add(regoValue);

            var addToAfterCareButton = new Button
            {
                Text = "Add to After Care",
                Style = FindResource("btn-default") as Style,
                Margin = new Thickness(0, 0, 0, 10),
                HeightRequest = 50
            };
            addToAfterCareButton.SetBinding(Button.CommandProperty, nameof(ShiftDocketArrowBoardViewModel.AddToAfterCareCommand));
            // The button and the confirmation label below read the same CanAddToAfterCare flag
            // with opposite visibility, so one of the two shows at a time.
            addToAfterCareButton.SetBinding(VisualElement.IsVisibleProperty, nameof(ShiftDocketArrowBoardViewModel.CanAddToAfterCare));
            itemLayout.Children.Add(addToAfterCareButton);

            var addedToAfterCareLabel = new Label
            {
                Style = FindResource("highlight") as Style,
                Margin = new Thickness(0, 0, 0, 10),
                Text = "Added to After Care"
            };
            addedToAfterCareLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                nameof(ShiftDocketArrowBoardViewModel.CanAddToAfterCare),
                converter: FindResource("NegateBooleanConverter") as IValueConverter));
            itemLayout.Children.Add(addedToAfterCareLabel);

            var separator = new BoxView
            {
                Style = FindResource("separator") as Style
            };
            // The separator is added last, so it marks the boundary between this entry and the
            // next one.
            itemLayout.Children.Add(separator);

            return itemLayout;
        });
    }
}
