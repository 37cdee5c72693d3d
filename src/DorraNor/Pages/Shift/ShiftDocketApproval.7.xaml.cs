using System.Runtime.CompilerServices;
using System.Text.Json;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.TimeZones;
using DorraNor.Enums;
using DorraNor.Models.ChecklistTemplates;
using DorraNor.Models.DTOs;
using DorraNor.Models.Shared;
using DorraNor.Pages.Checklist;
using DorraNor.RequestProviders;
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
		// One converter instance is shared by every binding in a single item template.
		var invertedBoolConverter = new InvertedBoolConverter();

		var employeeNameEntry = new Entry();
		employeeNameEntry.SetBinding(Entry.TextProperty, nameof(ShiftDocketEmployeeViewModel.EmployeeName));

		var noShowCheckBox = new CheckBox();
		noShowCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(ShiftDocketEmployeeViewModel.NoShow));

		var workTimesLayout = new VerticalStackLayout();
		// Work time fields are hidden for a no-show, since its times are not shown for approval.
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

		// The numeric keyboard limits input on the device, but the text still binds straight to
		// BreakMinutes.
		var breakMinutesEntry = new Entry { Keyboard = Keyboard.Numeric };
		breakMinutesEntry.SetBinding(Entry.TextProperty, nameof(ShiftDocketEmployeeViewModel.BreakMinutes));

		var durationLabel = new Label();
		// Duration and the invalid-time labels are bound to ValidWorkTimes in opposite senses, so
		// exactly one of them shows.
		durationLabel.SetBinding(IsVisibleProperty, nameof(ShiftDocketEmployeeViewModel.ValidWorkTimes));
		durationLabel.SetBinding(Label.TextProperty, nameof(ShiftDocketEmployeeViewModel.Duration));

		var invalidTimesLabel = new Label { Text = "Invalid work times" };
		invalidTimesLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ShiftDocketEmployeeViewModel.ValidWorkTimes), converter: invertedBoolConverter));

		var messageLabel = new Label();
		messageLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ShiftDocketEmployeeViewModel.ValidWorkTimes), converter: invertedBoolConverter));
		messageLabel.SetBinding(Label.TextProperty, nameof(ShiftDocketEmployeeViewModel.Message));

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

	// Private Methods
	private async Task LoadShiftDocketAsync()
    {
        // Loading only happens when the view model holds no docket yet, so once one is loaded this
        // returns at once and a later call (including Refresh) does not fetch again.
        if (Services.GetRequiredService<ShiftDocketApprovalViewModel>().ShiftDocket is null is false)
            return;

        // Settings.UserId and ShiftDocketId are unwrapped with .Value, so both must be set before
        // this runs or an InvalidOperationException is thrown and handled by the catch below.
        var request = new GetShiftDocketRequestProvider(
            LorleRioApiClient.Instance.HttpClient,
            RestApiConfiguration.Hosts,
            Settings.UserId!.Value,
            ReadOnly,
            ShiftDocketId!.Value);

        try
        {
            using var loadingToast = new LoadingToast("Loading shift docket...", Dispatcher);
            // The toast is disposed when the try block exits, so it only lasts as long as the load
            // itself.
            _ = loadingToast.ShowAsync(); // Fire and forget, allowing the toast to show while loading

            await Services.GetRequiredService<ShiftDocketApprovalViewModel>().LoadShiftDocketAsync(request, IgnoreIncompleteChecklists);

            // When checklists fail to load, the page leaves without reading the manager heading or
            // setting button state; the busy flag is cleared here and again in finally.
            if (Services.GetRequiredService<ShiftDocketApprovalViewModel>().FailedToLoadChecklists)
            {
                await MainThread.InvokeOnMainThreadAsync(() => PageSyncfusionToolkitEffectsView.IsBusy = false);
                await MainThread.InvokeOnMainThreadAsync(() => OnBackButtonPressed());
                return;
            }

            await LoadManagerHeadingAsync();
            SetButtonsState();

            // Ensure PDF and RTF are loaded and preview is initiated after shift docket is loaded
            _ = Task.Run(async () =>
            {
                await GetAndSetPdfAndRtfAsync();
                await InitiatePreviewAsync();
            });
        }
        catch (Exception ex)
        {
            await Toast.Make("Failed to load shift docket.").Show();
            Logger.Error("Failed to load shift docket.", ex);
            Crashes.TrackError(ex);
            await MainThread.InvokeOnMainThreadAsync(() => OnBackButtonPressed());
        }
        finally
        {
            // Clearing the busy state runs on every path, including the early return and the
            // failure path.
            await MainThread.InvokeOnMainThreadAsync(() => PageSyncfusionToolkitEffectsView.IsBusy = false);
        }
    }

	// Public Methods
	[RelayCommand(IncludeCancelCommand = true)]
    public async Task Refresh(CancellationToken cancellationToken)
    {
        try
        {
            await LoadShiftDocketAsync();
        }
        catch (Exception ex)
        {
            await Toast.Make("Error occured while refreshing shift docket.").Show(cancellationToken);
            Crashes.TrackError(ex);
            Logger.Error("Error occured while refreshing shift docket.", ex);
        }
    }
}
