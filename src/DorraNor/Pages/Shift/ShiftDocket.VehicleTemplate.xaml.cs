/*
 * Builds in code the list item for each vehicle on the docket. Each item stacks title and value
 * labels for type, rego and driver. A roof mounted arrow board block follows, with a required
 * label, Yes/No radio buttons and a validation message. A separator ends the item. Styles are set
 * as dynamic resources by key, so they follow changes to those resources. FindResource supplies
 * the converter for the validation message.
 */
using Microsoft.Maui.Controls.Xaml;
using DorraNor.Controls;
using DorraNor.MarkupExtensions;
using DorraNor.Services;
using DorraNor.ViewModels.Shift.Docket;

namespace DorraNor.Pages.Shift;

[QueryProperty("ShiftDocketId", "shiftDocketId")]
[QueryProperty("IgnoreIncompleteChecklists", "iic")]
public partial class ShiftDocket : ContentPage
{
    // Item template for the vehicles listed on the docket (bound to ShiftDocketVehicleViewModel).
    private DataTemplate CreateVehicleTemplate()
    {
        // The factory runs once per created item, so each item gets its own layout, and the local
        // helpers add to that layout.
        return new DataTemplate(() =>
        {
            var layout = new VerticalStackLayout();
            layout.SetDynamicResource(VisualElement.StyleProperty, "sl-listitem");

            void AddTitle(string text)
            {
                var title = new Label { Text = text };
                title.SetDynamicResource(VisualElement.StyleProperty, "dt");
                layout.Children.Add(title);
            }

            // The path binds against the item's binding context, which is the vehicle view model.
            void AddValue(string path)
            {
                var value = new Label { Margin = new Thickness(0, 0, 0, 10) };
                value.SetBinding(Label.TextProperty, path);
                value.SetDynamicResource(VisualElement.StyleProperty, "dd");
                layout.Children.Add(value);
            }

            AddTitle("Type");
            AddValue("VehicleType");
            AddTitle("Rego");
            AddValue("Rego");
            AddTitle("Driver");
            AddValue("Driver");

            var arrowBoardGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };
            // The whole arrow board block, including its label, choices and error, is shown only
            // while the bound flag is true.
            arrowBoardGrid.SetBinding(VisualElement.IsVisibleProperty, "RoofMountedArrowBoard");

            var arrowBoardLabel = new RequiredLabel();
            Grid.SetRow(arrowBoardLabel, 0);
            var labelExtension = new DisplayLabelMarkupExtension
            {
                LabelKey = "RoofMountedArrowBoardUsed",
                DefaultValue = "Roof Mounted Arrow Board Used",
                Plural = false
            };
            arrowBoardLabel.SetValue(RequiredLabel.TitleProperty, labelExtension.ProvideValue(null!));
            arrowBoardLabel.SetValue(RequiredLabel.RequiredProperty, true);
            arrowBoardLabel.SetDynamicResource(VisualElement.StyleProperty, "dt");
            arrowBoardGrid.Children.Add(arrowBoardLabel);

            var choices = new HorizontalStackLayout();
            Grid.SetRow(choices, 1);
            var yes = new RadioButton { Content = "Yes" };
            // Each button binds TwoWay to its own property, so checking a button writes true to
            // that button's property.
            yes.SetBinding(RadioButton.IsCheckedProperty, "RoofMountedArrowBoardUsed", BindingMode.TwoWay);
            choices.Children.Add(yes);
            var no = new RadioButton { Content = "No" };
            no.SetBinding(RadioButton.IsCheckedProperty, "RoofMountedArrowBoardNotUsed", BindingMode.TwoWay);
            choices.Children.Add(no);
            arrowBoardGrid.Children.Add(choices);

            var error = new Label { Text = "Please select Yes or No." };
            Grid.SetRow(error, 2);
            // The converter negates the validity flag, so the message is visible while
            // ValidRoofMountedArrowBoardUsedSelection is false.
            error.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ValidRoofMountedArrowBoardUsedSelection", converter: FindResource("NegateBooleanConverter") as IValueConverter));
            error.SetDynamicResource(VisualElement.StyleProperty, "error");
            arrowBoardGrid.Children.Add(error);

            layout.Children.Add(arrowBoardGrid);

            var separator = new BoxView();
            separator.SetDynamicResource(VisualElement.StyleProperty, "separator");
            layout.Children.Add(separator);

            return layout;
        });
    }

    private object? FindResource(string key)
    {
        // Page resources take precedence over application resources. The method returns null when
        // neither has the key or when there is no current application.
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
