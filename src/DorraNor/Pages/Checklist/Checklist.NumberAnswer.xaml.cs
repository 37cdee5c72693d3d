/*
 * Builds in code the view for a checklist answer that takes a number: a numeric entry bound
 * two-way to the answer's validated number value, with that value's error messages listed below
 * it. Visibility and editability follow the answer view model inherited as binding context.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Core;
using DorraNor.ViewModels;
using DorraNor.ViewModels.Checklist;
using Validatable = DorraNor.Validations.Validatable<decimal?>;

namespace DorraNor.Pages.Checklist;

[QueryProperty(nameof(ChecklistId), "checklistId")]
[QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
public partial class Checklist : ContentPage
{
	#region number answer layout
	static View CreateNumberAnswerView()
	{
		var numberValuePath = nameof(ChecklistAnswerViewModel.NumberValue);

		var container = new VerticalStackLayout();
		container.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ChecklistAnswerViewModel.IsVisible), BindingMode.TwoWay));

		var entry = new Entry { Keyboard = Keyboard.Numeric };
		entry.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
		// The path resolves to NumberValue.Value, so typed text writes into the validatable
		// wrapper's Value rather than replacing the wrapper.
		entry.SetBinding(Entry.TextProperty, new Binding($"{numberValuePath}.{nameof(Validatable.Value)}", BindingMode.TwoWay));
		entry.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(ChecklistAnswerViewModel.CanEdit)));

		var errors = new VerticalStackLayout();
		// Each error item becomes its own small red label, showing the item itself as its text.
		BindableLayout.SetItemTemplate(errors, new DataTemplate(() =>
		{
			var error = new Label { TextColor = Colors.Red, FontSize = 12 };
			error.SetBinding(Label.TextProperty, new Binding("."));
			return error;
		}));
		errors.SetBinding(BindableLayout.ItemsSourceProperty, new Binding($"{numberValuePath}.{nameof(Validatable.Errors)}"));
		// Hides the error list when Errors is null or empty, so no blank space shows under the
		// entry.
		errors.SetBinding(VisualElement.IsVisibleProperty, new Binding($"{numberValuePath}.{nameof(Validatable.Errors)}", converter: new IsListNotNullOrEmptyConverter()));
		errors.SetBinding(BindableObject.BindingContextProperty, new Binding("."));

		container.Children.Add(entry);
		container.Children.Add(errors);
		return container;
	}

	#endregion number answer layout
}
