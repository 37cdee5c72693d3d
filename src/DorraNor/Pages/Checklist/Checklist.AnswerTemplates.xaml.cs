/*
 * Builds, in code, the views that the question type template selector shows for number, time and
 * drop down list answers. SetCodeBuiltAnswerTemplates stores DataTemplates on the selector held in
 * the page resources. For each item, a template's factory stacks the question header, the answer
 * view and the photo footer in a layout that hides when the item's IsVisible is false. Styles and
 * converters come through FindStaticResource, which checks page resources before application ones.
 */
using Microsoft.Maui.Controls;
using DorraNor.Controls;
using DorraNor.DataTemplateSelectors;

namespace DorraNor.Pages.Checklist;

public partial class Checklist : ContentPage
{
	private View CreateAnswerTemplate()
	{
		var layout = new VerticalStackLayout { Spacing = 5 };
		layout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));

		var header = new ChecklistAnswerHeader();
		// Binding "." hands the answer item itself, the layout's binding context, to the header.
		header.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
		layout.Children.Add(header);

		var picker = new Picker { Title = "---Select---" };
		picker.SetBinding(Picker.ItemsSourceProperty, new Binding("AnswerChoices.Value"));
		picker.ItemDisplayBinding = new Binding("Text");
		// Picker.SelectedItem binds two-way by default, so a user's pick is written back to
		// SelectedChoice.Value.
		picker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedChoice.Value"));
		picker.SetValue(VisualElement.StyleProperty, FindStaticResource("selectpicker"));
		// While CanEdit is false the picker is disabled and enters the Disabled visual state
		// defined below.
		picker.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanEdit"));

		var disabledState = new VisualState { Name = "Disabled" };
		disabledState.Setters.Add(new Setter
		{
			Property = VisualElement.BackgroundColorProperty,
			Value = FindStaticResource("colorSecondary")
		});
		var stateGroup = new VisualStateGroup();
		stateGroup.States.Add(disabledState);
		// The Normal state takes the Disabled setter off again, so the secondary colour shows only
		// while CanEdit is false.
		stateGroup.States.Add(new VisualState { Name = "Normal" });
		VisualStateManager.GetVisualStateGroups(picker).Add(stateGroup);
		layout.Children.Add(picker);

		var errorLabel = new Label();
		// Text and visibility both read SelectedChoice.Errors through different converters, so the
		// label follows the same error list.
		errorLabel.SetBinding(Label.TextProperty, new Binding("SelectedChoice.Errors",
			converter: (IValueConverter)FindStaticResource("FirstValidationErrorConverter")));
		errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedChoice.Errors",
			converter: (IValueConverter)FindStaticResource("ValidationErrorVisibilityConverter")));
		errorLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("error"));
		layout.Children.Add(errorLabel);

		var footer = new ChecklistAnswerFooter();
		footer.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
		layout.Children.Add(footer);

		return layout;
	}

	/// <summary>
	/// Hands the question type selector the answer templates built in code: number (.NumberAnswer), time (.TimeAnswer)
	/// and drop down list (above). Each shows the question header above the answer and the photo
	/// footer below it, as the drop down list template does.
	/// </summary>
	private void SetCodeBuiltAnswerTemplates()
	{
		// The page resources must already hold a QuestionTypeTemplateSelector under this key, or
		// the cast fails.
		var selector = (QuestionTypeTemplateSelector)Resources["QuestionTypeTemplateSelector"];
		selector.NumberTemplate = new DataTemplate(() => CreateAnswerTemplate(CreateNumberAnswerView()));
		// CreateContent runs inside the factory, so each item gets a new time view rather than one
		// shared view.
		selector.TimeTemplate = new DataTemplate(() => CreateAnswerTemplate((View)CreateTimeAnswerTemplate().CreateContent()));
		// The parameterless overload serves as the template's factory, so each drop down item gets
		// its own picker layout.
		selector.DropDownListTemplate = new DataTemplate(CreateAnswerTemplate);
	}

	private static View CreateAnswerTemplate(View answerView)
	{
		var layout = new VerticalStackLayout { Spacing = 5 };
		layout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
		// Header and footer get no explicit binding here and inherit the layout's binding context,
		// the answer item.
		layout.Children.Add(new ChecklistAnswerHeader());
		layout.Children.Add(answerView);
		layout.Children.Add(new ChecklistAnswerFooter());
		return layout;
	}

	/// <summary>
	/// When both dictionaries hold the key, the page's value wins; when neither does, null is
	/// returned.
	/// </summary>
	private object FindStaticResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
