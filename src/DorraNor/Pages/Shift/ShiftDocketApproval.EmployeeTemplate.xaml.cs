/*
 * Builds the per-employee row template for the shift docket approval page, creating a fresh
 * control tree each time the template is inflated. Every control binds by name to the row's
 * binding context, using ShiftDocketEmployeeViewModel member names through nameof so that renames
 * stay in step. The no-show checkbox decides whether the work-times block shows. The
 * valid-work-times flag switches between the duration label and the invalid-times warning with its
 * message.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.TimeZones;
using DorraNor.Pages.Checklist;
using DorraNor.ViewModels.Shift;
using DateTimeOffset = System.DateTimeOffset;
using Instant = NodaTime.Instant;
using Task = System.Threading.Tasks.Task;

namespace DorraNor.Pages.Shift;

/// <summary>
/// Represents the page for managing employee break times and work allocations for a shift docket approval.
/// </summary>
[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(ReadOnly), "readOnly")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocketApproval : ContentPage
{
	// Layout
	private static DataTemplate CreateEmployeeTemplate() => new(() =>
	{
		// One converter instance serves all three inverted bindings in this row, since it only
		// negates the bound bool.
		var invertedBoolConverter = new InvertedBoolConverter();

		var employeeNameEntry = new Entry();
		employeeNameEntry.SetBinding(Entry.TextProperty, nameof(ShiftDocketEmployeeViewModel.EmployeeName));

		var noShowCheckBox = new CheckBox();
		noShowCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(ShiftDocketEmployeeViewModel.NoShow));

		var workTimesLayout = new VerticalStackLayout();
		// The binding is inverted so that ticking no-show hides the work type, start, finish,
		// break and result controls, and clearing it shows them again.
		workTimesLayout.SetBinding(IsVisibleProperty, new Binding(nameof(ShiftDocketEmployeeViewModel.NoShow), converter: invertedBoolConverter));

		var workTypeLabel = new Label();
		workTypeLabel.SetBinding(Label.TextProperty, nameof(ShiftDocketEmployeeViewModel.SelectedWorkTypeText));

		var startDatePicker = new DatePicker();
		startDatePicker.SetBinding(DatePicker.DateProperty, nameof(ShiftDocketEmployeeViewModel.StartDate));

		var startTimePicker = new TimePicker();
		startTimePicker.SetBinding(TimePicker.TimeProperty, nameof(ShiftDocketEmployeeViewModel.StartTime));

		var finishDatePicker = new DatePicker();
		finishDatePicker.SetBinding(DatePicker.DateProperty, nameof(ShiftDocketEmployeeViewModel.FinishDate));

		var finishTimePicker = new TimePicker();
		finishTimePicker.SetBinding(TimePicker.TimeProperty, nameof(ShiftDocketEmployeeViewModel.FinishTime));

		var breakStartTimePicker = new TimePicker();
		breakStartTimePicker.SetBinding(TimePicker.TimeProperty, nameof(ShiftDocketEmployeeViewModel.BreakStartTime));

		// The numeric keyboard only shapes on-screen input. The text still binds to BreakMinutes
		// as a string, so empty or non-numeric text is handled by the binding and view model.
		var breakMinutesEntry = new Entry { Keyboard = Keyboard.Numeric };
		breakMinutesEntry.SetBinding(Entry.TextProperty, nameof(ShiftDocketEmployeeViewModel.BreakMinutes));

		var durationLabel = new Label();
		// The duration shows only while ValidWorkTimes is true, and the two labels below use the
		// inverted value, so the duration and the warning pair never show together.
		durationLabel.SetBinding(IsVisibleProperty, nameof(ShiftDocketEmployeeViewModel.ValidWorkTimes));
		durationLabel.SetBinding(Label.TextProperty, nameof(ShiftDocketEmployeeViewModel.Duration));

		var invalidTimesLabel = new Label { Text = "Invalid work times" };
		invalidTimesLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ShiftDocketEmployeeViewModel.ValidWorkTimes), converter: invertedBoolConverter));

		var messageLabel = new Label();
		// This label shares the fixed warning's inverted visibility, so the Message text appears
		// only beside it when the times are invalid.
		messageLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ShiftDocketEmployeeViewModel.ValidWorkTimes), converter: invertedBoolConverter));
		messageLabel.SetBinding(Label.TextProperty, nameof(ShiftDocketEmployeeViewModel.Message));

		// Child order sets the on-screen order from top to bottom.
		workTimesLayout.Children.Add(workTypeLabel);
		workTimesLayout.Children.Add(startDatePicker);
		workTimesLayout.Children.Add(startTimePicker);
		workTimesLayout.Children.Add(finishDatePicker);
		workTimesLayout.Children.Add(finishTimePicker);
		workTimesLayout.Children.Add(breakStartTimePicker);
		workTimesLayout.Children.Add(breakMinutesEntry);
		workTimesLayout.Children.Add(durationLabel);
		workTimesLayout.Children.Add(invalidTimesLabel);
		workTimesLayout.Children.Add(messageLabel);

		// The name and no-show controls sit outside the hidden block, so a no-show employee can
		// still be named and unmarked.
		return new VerticalStackLayout
		{
			Children =
			{
				employeeNameEntry,
				noShowCheckBox,
				workTimesLayout
			}
		};
	});
}
