/*
 * Builds, in code, the visual tree for one after-care row of the shift docket list. Each call to
 * LoadDataTemplate returns a new VerticalStackLayout with its own name scope, and its controls
 * bind to the row's binding context. The two picker item sources are the exception: they bind
 * through the "AfterCaresList" element, which is looked up first in the row scope and then in the
 * page scope. Styles and converters come from FindResource, which checks page resources before
 * application resources. The EnableQuantity flag switches each field between editable controls and
 * read-only labels, and every clear icon sends a field name to ClearAfterCareCommand.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using DorraNor.Bindings;
using DorraNor.Controls;
using DorraNor.MarkupExtensions;

namespace DorraNor.Pages.Shift;

public partial class ShiftDocket : ContentPage
{
	private sealed partial class AfterCareItemTemplate
	{
		/// <summary>
		/// Glyph used by every clear icon built in CreateClearIcon, rendered with the "MIF" font
		/// family.
		/// </summary>
		private const string ClearGlyph = "\uDB80\uDC6E";

		private readonly ShiftDocket root;
		/// <summary>
		/// Captured once at construction. It is null if the page has no name scope, and
		/// FindReference skips a null scope through its null-conditional lookup.
		/// </summary>
		private readonly INameScope _pageScope;

		/// <summary>
		/// Rows look up "AfterCaresList" in the page's name scope and resources in the page first.
		/// </summary>
		internal AfterCareItemTemplate(ShiftDocket root)
		{
			this.root = root;
			_pageScope = NameScope.GetNameScope(root);
		}

		internal object LoadDataTemplate()
		{
			// Each row gets its own new scope, so the "pickupDate" name registered below is
			// separate for every row and from the page.
			INameScope nameScope = new NameScope();
			var itemLayout = new VerticalStackLayout();
			NameScope.SetNameScope(itemLayout, nameScope);
			itemLayout.SetValue(VisualElement.StyleProperty, FindResource("sl-listitem"));

			var equipmentTitle = new RequiredLabel();
			equipmentTitle.SetValue(RequiredLabel.TitleProperty, new DisplayLabelMarkupExtension { LabelKey = "Equipment", DefaultValue = "Equipment" }.ProvideValue(null));
			equipmentTitle.SetBinding(RequiredLabel.RequiredProperty, new Binding("EnableQuantity"));
			equipmentTitle.SetValue(VisualElement.StyleProperty, FindResource("dt"));
			itemLayout.Children.Add(equipmentTitle);

			var equipmentGrid = new Grid
			{
				ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }
			};

			var equipmentLabel = new Label();
			Grid.SetColumn(equipmentLabel, 0);
			equipmentLabel.SetBinding(Label.TextProperty, new Binding("Equipment"));
			equipmentLabel.SetValue(VisualElement.StyleProperty, FindResource("dd"));
			// The label and the picker share column 0 and are shown in opposite cases through the
			// negating converter, so only one is visible. True shows the editable picker and false
			// shows the read-only text.
			equipmentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableQuantity", converter: (IValueConverter)FindResource("NegateBooleanConverter")));
			equipmentGrid.Children.Add(equipmentLabel);

			var equipmentPicker = new Picker { Title = "---Select---" };
			Grid.SetColumn(equipmentPicker, 0);
			// Items come from the list element's BindingContext rather than the row's, which is a
			// single item. The source is resolved once, here. The row scope is still empty at this
			// point, so the element can only be found in the page scope.
			equipmentPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.Equipments", source: FindReference(nameScope, "AfterCaresList")));
			equipmentPicker.ItemDisplayBinding = new Binding("Text");
			// The selection goes into SelectedEquipment.Value, and SelectedEquipment.Errors drives
			// the error label added just below the grid.
			equipmentPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedEquipment.Value"));
			equipmentPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableQuantity"));
			equipmentPicker.HorizontalOptions = LayoutOptions.Fill;
			equipmentGrid.Children.Add(equipmentPicker);

			// "Equipment" becomes the tap's command parameter, so the shared ClearAfterCareCommand
			// can tell which field to reset.
			var equipmentClear = CreateClearIcon("Equipment");
			equipmentClear.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableQuantity"));
			equipmentGrid.Children.Add(equipmentClear);
			itemLayout.Children.Add(equipmentGrid);

			itemLayout.Children.Add(CreateErrorLabel("SelectedEquipment.Errors"));

			var quantityTitle = new RequiredLabel();
			quantityTitle.SetValue(RequiredLabel.TitleProperty, "Qty");
			quantityTitle.SetBinding(RequiredLabel.RequiredProperty, new Binding("EnableQuantity"));
			quantityTitle.SetValue(VisualElement.StyleProperty, FindResource("dt"));
			quantityTitle.Margin = new Thickness(0, 10, 0, 0);
			itemLayout.Children.Add(quantityTitle);

			// This follows the equipment pattern: the numeric entry shows when EnableQuantity is
			// true and the label below shows when it is false. Both read Quantity.Value.
			var quantityEntry = new CustomEntry { Keyboard = Keyboard.Numeric };
			quantityEntry.SetBinding(Entry.TextProperty, new Binding("Quantity.Value"));
			quantityEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableQuantity"));
			itemLayout.Children.Add(quantityEntry);

			var quantityLabel = new Label();
			quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity.Value"));
			quantityLabel.SetValue(VisualElement.StyleProperty, FindResource("dd"));
			quantityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableQuantity", converter: (IValueConverter)FindResource("NegateBooleanConverter")));
			itemLayout.Children.Add(quantityLabel);

			itemLayout.Children.Add(CreateErrorLabel("Quantity.Errors"));

			var replacementLabel = new Label();
			replacementLabel.SetValue(Label.TextProperty, new DisplayLabelMarkupExtension { LabelKey = "Equipment", DefaultValue = "Equipment", Prefix = "This replaces damaged or missing" }.ProvideValue(null));
			replacementLabel.SetValue(VisualElement.StyleProperty, FindResource("dt"));
			replacementLabel.Margin = new Thickness(0, 10, 0, 0);
			itemLayout.Children.Add(replacementLabel);

			var replacementCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.Start };
			replacementCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("Replacement"));
			itemLayout.Children.Add(replacementCheckBox);

			var pickupLabel = new Label { Text = "Anticipated Pickup Date" };
			pickupLabel.SetValue(VisualElement.StyleProperty, FindResource("dt"));
			pickupLabel.Margin = new Thickness(0, 10, 0, 0);
			itemLayout.Children.Add(pickupLabel);

			// The first column is fixed at 130, matching the date picker's WidthRequest, so the
			// clear icon in the Auto column sits right next to the picker.
			var pickupGrid = new Grid
			{
				ColumnDefinitions = { new ColumnDefinition(new GridLength(130)), new ColumnDefinition(GridLength.Auto) }
			};

			var pickupDate = new ExtendedDatePicker();
			// The same string serves as the registered name in the row scope and as the StyleId.
			nameScope.RegisterName("pickupDate", pickupDate);
			pickupDate.StyleId = "pickupDate";
			Grid.SetColumn(pickupDate, 0);
			pickupDate.SetBinding(ExtendedDatePicker.NullableDateProperty, new Binding("PickupDate"));
			pickupDate.SetBinding(DatePicker.FormatProperty, new Binding("DisplayDateFormat"));
			pickupDate.WidthRequest = 130;
			pickupDate.HeightRequest = 50;
			pickupGrid.Children.Add(pickupDate);

			pickupGrid.Children.Add(CreateClearIcon("PickupDate"));
			itemLayout.Children.Add(pickupGrid);

			var vehicleLabel = new Label();
			vehicleLabel.SetValue(Label.TextProperty, new DisplayLabelMarkupExtension { LabelKey = "Equipment", DefaultValue = "Equipment", Suffix = "Taken From Vehicle" }.ProvideValue(null));
			vehicleLabel.SetValue(VisualElement.StyleProperty, FindResource("dt"));
			vehicleLabel.Margin = new Thickness(0, 10, 0, 0);
			vehicleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableQuantity"));
			itemLayout.Children.Add(vehicleLabel);

			var vehicleGrid = new Grid
			{
				ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }
			};
			// The whole vehicle grid is hidden when EnableQuantity is false. Unlike equipment and
			// quantity, it has no read-only label to fall back on.
			vehicleGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableQuantity"));

			var vehiclePicker = new Picker();
			Grid.SetColumn(vehiclePicker, 0);
			vehiclePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.ShiftDocketVehicleItems", source: FindReference(nameScope, "AfterCaresList")));
			vehiclePicker.ItemDisplayBinding = new Binding("Text");
			vehiclePicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedShiftDocketVehicle"));
			vehiclePicker.HorizontalOptions = LayoutOptions.Fill;
			vehicleGrid.Children.Add(vehiclePicker);

			vehicleGrid.Children.Add(CreateClearIcon("ShiftDocketVehicle"));
			itemLayout.Children.Add(vehicleGrid);

			var removeButton = new Button { Text = "Remove" };
			// This binds against the row's context, so the command is taken from the after-care
			// item itself.
			removeButton.SetBinding(Button.CommandProperty, new Binding("RemoveAfterCareCommand"));
			removeButton.SetValue(VisualElement.StyleProperty, FindResource("btn-default"));
			removeButton.HorizontalOptions = LayoutOptions.End;
			removeButton.WidthRequest = 100;
			removeButton.Margin = new Thickness(0, 0, 0, 5);
			removeButton.HeightRequest = 50;
			itemLayout.Children.Add(removeButton);

			var separator = new BoxView();
			separator.SetValue(VisualElement.StyleProperty, FindResource("separator"));
			itemLayout.Children.Add(separator);

			return itemLayout;
		}

		/// <summary>
		/// The icon goes in column 1 of whichever grid adds it. A tap runs the row's
		/// ClearAfterCareCommand with commandParameter naming the field, for example "PickupDate"
		/// for the date picker's icon.
		/// </summary>
		private Image CreateClearIcon(string commandParameter)
		{
			var icon = new Image();
			Grid.SetColumn(icon, 1);
			icon.SetValue(VisualElement.StyleProperty, FindResource("icondelete"));
			icon.Source = new FontImageSource
			{
				FontFamily = "MIF",
				Glyph = ClearGlyph,
				Color = Colors.Black
			};
			var tap = new TapGestureRecognizer { CommandParameter = commandParameter };
			tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearAfterCareCommand"));
			icon.GestureRecognizers.Add(tap);
			return icon;
		}

		/// <summary>
		/// Both bindings read the same errors path. One converter produces the text shown and the
		/// other produces the visibility.
		/// </summary>
		private Label CreateErrorLabel(string errorsPath)
		{
			var errorLabel = new Label();
			errorLabel.SetBinding(Label.TextProperty, new Binding(errorsPath, converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
			errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(errorsPath, converter: (IValueConverter)FindResource("ValidationErrorVisibilityConverter")));
			errorLabel.SetValue(VisualElement.StyleProperty, FindResource("error"));
			return errorLabel;
		}

		/// <summary>
		/// Page resources are searched before application resources, so a page key hides an
		/// application key with the same name. A key found in neither place returns null, and the
		/// caller then receives a null style or converter.
		/// </summary>
		private object FindResource(string key)
		{
			if (root is VisualElement page && page.Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}

		/// <summary>
		/// The row scope is searched before the page scope captured at construction, and the first
		/// non-null match wins. A null scope is skipped, and null is returned when no scope has the
		/// name.
		/// </summary>
		private object FindReference(INameScope templateScope, string name)
		{
			foreach (var scope in new INameScope[] { templateScope, _pageScope })
			{
				var found = scope?.FindByName(name);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
