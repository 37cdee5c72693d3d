using CommunityToolkit.Maui.Converters;
using DorraNor.ViewModels.Employee;

namespace DorraNor.Pages.Employee;

[QueryProperty(nameof(RecordId), "id")]
[QueryProperty(nameof(Entity), "e")]
[QueryProperty(nameof(Signature), "s")]
public partial class EmployeeLeaveEntry : ContentPage
{
    public EmployeeLeaveEntry(EmployeeLeaveEntryViewModel vm)
    {
        // The binding context is set before InitializeComponent so bindings declared in XAML
        // resolve against this view model from the first pass.
        BindingContext = viewModel = vm;
        InitializeComponent();

        // Alerts are shown through the page's async handler; the event subscription lives as long
        // as the view model holds this page.
        viewModel.OnInvalidationMessage += async (_, message) => await ShowAlert(message);

        // Runs after the alert handler is attached, so any invalid value found here raises an
        // alert at once.
        viewModel.ValidateAllValuesCommand.Execute(null);

    }

    private View CreateLeaveDetailsView()
    {
        var messageLabel = new Label();
        messageLabel.SetBinding(Label.TextProperty, "Message");
        // The message label is hidden whenever Message is null or empty, so no blank space is
        // left.
        messageLabel.SetBinding(IsVisibleProperty, "Message", converter: new IsStringNotNullOrEmptyConverter());

        var unavailableReasonPicker = new Picker { ItemDisplayBinding = new Binding("Text") };
        unavailableReasonPicker.SetBinding(Picker.ItemsSourceProperty, "UnavailableReasons");
        unavailableReasonPicker.SetBinding(Picker.SelectedItemProperty, "UnavailableReason.Value", BindingMode.TwoWay);

        var unavailableShiftTypePicker = new Picker { ItemDisplayBinding = new Binding("Text") };
        unavailableShiftTypePicker.SetBinding(Picker.ItemsSourceProperty, "UnavailableShiftTypes");
        unavailableShiftTypePicker.SetBinding(Picker.SelectedItemProperty, "UnavailableShiftType.Value", BindingMode.TwoWay);

        var startDatePicker = new DatePicker();
        startDatePicker.SetBinding(DatePicker.DateProperty, "StartDate.Value", BindingMode.TwoWay);
        startDatePicker.SetBinding(DatePicker.FormatProperty, "DisplayDateFormat");

        var startShiftTypePicker = new Picker { ItemDisplayBinding = new Binding("Text") };
        startShiftTypePicker.SetBinding(Picker.ItemsSourceProperty, "ShiftTypes");
        startShiftTypePicker.SetBinding(Picker.SelectedItemProperty, "StartShiftType.Value", BindingMode.TwoWay);
        // The start shift type can only be chosen while EnableShiftType is true; the selection
        // stays bound either way.
        startShiftTypePicker.SetBinding(IsEnabledProperty, "EnableShiftType");

        var finishDatePicker = new DatePicker();
        finishDatePicker.SetBinding(DatePicker.DateProperty, "FinishDate.Value", BindingMode.TwoWay);

        return new VerticalStackLayout
        {
            Children =
            {
                messageLabel,
                unavailableReasonPicker,
                CreateErrorsLabel("UnavailableReason.Errors"),
                unavailableShiftTypePicker,
                CreateErrorsLabel("UnavailableShiftType.Errors"),
                startDatePicker,
                CreateErrorsLabel("StartDate.Errors"),
                startShiftTypePicker,
                CreateErrorsLabel("StartShiftType.Errors"),
                finishDatePicker
            }
        };

        // Each errors label joins its list with newlines, one error per line, and is hidden when
        // the list is null or empty.
        static Label CreateErrorsLabel(string errorsPath)
        {
            var errorsLabel = new Label();
            errorsLabel.SetBinding(Label.TextProperty, errorsPath, converter: new ListToStringConverter { Separator = Environment.NewLine });
            errorsLabel.SetBinding(IsVisibleProperty, errorsPath, converter: new IsListNotNullOrEmptyConverter());
            return errorsLabel;
        }
    }

    /// <summary>
    /// Alerts are marshalled to the UI thread; when there is no app or main page, nothing is shown
    /// and a completed task is returned.
    /// </summary>
    private Task ShowAlert(string message) =>
        App.Current?.Dispatcher.DispatchIfRequiredAsync(() =>
            (App.Current?.MainPage)?.DisplayAlert(AppStrings.Invalid, message, AppStrings.OK) ?? Task.CompletedTask
        ) ?? Task.CompletedTask;
}
