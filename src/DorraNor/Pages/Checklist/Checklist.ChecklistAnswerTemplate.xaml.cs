/*
 * Builds the data template that shows one checklist answer: a picker for choosing among the
 * answer's choices, a list of error labels under it, and a stack around both whose visibility
 * follows the answer. All bindings resolve against each templated item's binding context.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls;
using DorraNor.ViewModels;
using DorraNor.ViewModels.Checklist;

namespace DorraNor.Pages.Checklist;

public partial class Checklist
{
    internal static DataTemplate CreateChecklistAnswerTemplate() => new(() =>
    {
        var answerPicker = new Picker
        {
            ItemDisplayBinding = new Binding(nameof(PhraseItemViewModel.Text))
        };
        answerPicker.SetBinding(Picker.ItemsSourceProperty, "AnswerChoices.Value");
        // Two-way, so picking an item writes back to SelectedChoice.Value as well as reading it.
        answerPicker.SetBinding(Picker.SelectedItemProperty, "SelectedChoice.Value", BindingMode.TwoWay);
        answerPicker.SetBinding(VisualElement.IsEnabledProperty, nameof(ChecklistAnswerViewModel.CanEdit));

        var errorLayout = new VerticalStackLayout();
        // The converter hides the error stack whenever Errors is null or empty.
        errorLayout.SetBinding(VisualElement.IsVisibleProperty, "SelectedChoice.Errors", converter: new IsListNotNullOrEmptyConverter());
        BindableLayout.SetItemTemplate(errorLayout, new DataTemplate(() =>
        {
            var errorLabel = new Label();
            // The "." path binds each error item itself as the label text.
            errorLabel.SetBinding(Label.TextProperty, ".");
            return errorLabel;
        }));
        errorLayout.SetBinding(BindableLayout.ItemsSourceProperty, "SelectedChoice.Errors");

        var answerLayout = new VerticalStackLayout
        {
            answerPicker,
            errorLayout
        };
        answerLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(ChecklistAnswerViewModel.IsVisible));

        return answerLayout;
    });
}
