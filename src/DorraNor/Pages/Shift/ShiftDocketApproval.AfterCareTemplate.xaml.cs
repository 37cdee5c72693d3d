/*
 * Builds in code the view for one after-care equipment entry: a vertical stack of caption and
 * value label pairs, then a separator. Values are bound to the item's binding context, and
 * captions are either fixed text or produced once by DisplayLabelMarkupExtension. Styles and the
 * date converter are looked up by key through FindStaticResource.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using DorraNor.MarkupExtensions;

namespace DorraNor.Pages.Shift;

public partial class ShiftDocketApproval : ContentPage
{
	// One entry of the after-care equipment list
	private object LoadAfterCareItemTemplate()
	{
		// If "sl-listitem" is not found, FindStaticResource returns null and the `as` cast leaves
		// Style null, so the stack keeps its default look.
		var layout = new VerticalStackLayout
		{
			Style = FindStaticResource("sl-listitem") as Style
		};

		var equipmentCaption = CreateCaptionLabel();
		// The caption is set to whatever ProvideValue returns at build time, not bound.
		equipmentCaption.SetValue(Label.TextProperty, ProvideDisplayLabel(new DisplayLabelMarkupExtension
		{
			LabelKey = "Equipment",
			DefaultValue = "Equipment"
		}));
		layout.Children.Add(equipmentCaption);

		var equipmentValue = CreateValueLabel();
		equipmentValue.SetBinding(Label.TextProperty, new Binding("Equipment"));
		layout.Children.Add(equipmentValue);

		var quantityCaption = CreateCaptionLabel();
		quantityCaption.Text = "Qty";
		layout.Children.Add(quantityCaption);

		var quantityValue = CreateValueLabel();
		quantityValue.SetBinding(Label.TextProperty, new Binding("Quantity.Value"));
		layout.Children.Add(quantityValue);

		var replacementCaption = CreateCaptionLabel();
		replacementCaption.SetValue(Label.TextProperty, ProvideDisplayLabel(new DisplayLabelMarkupExtension
		{
			LabelKey = "Equipment",
			DefaultValue = "Equipment",
			Prefix = "This replaces damaged or missing"
		}));
		layout.Children.Add(replacementCaption);

		var replacementValue = CreateValueLabel();
		replacementValue.Text = "No";
		// The label shows "No" unless Replacement matches "True", in which case the trigger's
		// setter switches the text to "Yes".
		var replacementTrigger = new DataTrigger(typeof(Label))
		{
			Binding = new Binding("Replacement"),
			Value = "True"
		};
		replacementTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "Yes" });
		replacementValue.Triggers.Add(replacementTrigger);
		layout.Children.Add(replacementValue);

		var pickupCaption = CreateCaptionLabel();
		pickupCaption.Text = "Anticipated Pickup Date";
		layout.Children.Add(pickupCaption);

		var pickupValue = CreateValueLabel();
		// When "DisplayDateConverter" is missing, Converter is null and PickupDate is shown
		// without conversion.
		pickupValue.SetBinding(Label.TextProperty, new Binding("PickupDate")
		{
			Converter = FindStaticResource("DisplayDateConverter") as IValueConverter
		});
		layout.Children.Add(pickupValue);

		var vehicleCaption = CreateCaptionLabel();
		vehicleCaption.SetValue(Label.TextProperty, ProvideDisplayLabel(new DisplayLabelMarkupExtension
		{
			LabelKey = "Equipment",
			DefaultValue = "Equipment",
			Suffix = "Taken From Vehicle"
		}));
		layout.Children.Add(vehicleCaption);

		var vehicleValue = CreateValueLabel();
		vehicleValue.SetBinding(Label.TextProperty, new Binding("ShiftDocketVehicleRego"));
		layout.Children.Add(vehicleValue);

		layout.Children.Add(new BoxView
		{
			Style = FindStaticResource("separator") as Style
		});

		return layout;
	}

	private Label CreateCaptionLabel()
	{
		return new Label
		{
			Style = FindStaticResource("dt") as Style
		};
	}

	private Label CreateValueLabel()
	{
		// The 10-unit bottom margin spaces each pair from the next caption.
		return new Label
		{
			Style = FindStaticResource("dd") as Style,
			Margin = new Thickness(0, 0, 0, 10)
		};
	}

	private static object ProvideDisplayLabel(DisplayLabelMarkupExtension extension)
	{
		// No service provider is passed, so the extension must not need one.
		return extension.ProvideValue(null);
	}

	private object FindStaticResource(string key)
	{
		// Page resources are checked before application resources, so a page key shadows an app
		// key of the same name. If neither has the key, this returns null.
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;

		if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;

		return null;
	}
}
