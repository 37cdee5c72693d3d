/*
 * Shows an employee's shifts through a view model that is created once and set as the binding
 * context. Each appearance loads the view model and subscribes to three messages that each trigger
 * a shift reload; disappearing unloads and unsubscribes, so reloads happen only while the page is
 * visible. Row buttons pass their data through CommandParameter and navigate while Busy is held
 * true.
 */
using CommunityToolkit.Mvvm.Messaging;
using DorraNor.Services;
using DorraNor.ViewModels.Shift;
using DorraNorCore.Messages;

namespace DorraNor.Pages.Shift;

public partial class EmployeeShifts : ContentPage
{
    private readonly EmployeeShiftsViewModel employeeShiftsViewModel;
    public EmployeeShifts()
    {
        InitializeComponent();

        employeeShiftsViewModel = new EmployeeShiftsViewModel();
        BindingContext = employeeShiftsViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        employeeShiftsViewModel.OnLoad();
        RegisterSubscriptions();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        employeeShiftsViewModel.OnUnload();
        DisposeSubscriptions();
    }

    private void RegisterSubscriptions()
    {
        // WeakReferenceMessenger throws if this recipient registers the same message type twice,
        // so every registration here must stay paired with the Unregister calls made in
        // OnDisappearing.
        WeakReferenceMessenger.Default.Register<ForegroundPushNotificationReceivedMessage>(this, async (r, m) =>
        {
            await employeeShiftsViewModel.GetShifts();
        });

        // A row's confirm or decline went through; the reload shows the shift's new state.
        WeakReferenceMessenger.Default.Register<ConfirmShiftMessage>(this, async (r, m) =>
        {
            await employeeShiftsViewModel.GetShifts();
        });

        WeakReferenceMessenger.Default.Register<DeclineShiftMessage>(this, async (r, m) =>
        {
            await employeeShiftsViewModel.GetShifts();
        });
    }

    private void DisposeSubscriptions()
    {
        WeakReferenceMessenger.Default.Unregister<ForegroundPushNotificationReceivedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<ConfirmShiftMessage>(this);
        WeakReferenceMessenger.Default.Unregister<DeclineShiftMessage>(this);
    }

    async void btnShowLinkedShifts_Clicked(object sender, EventArgs e)
    {
        // Convert.ToInt32 accepts a numeric or string parameter; a null parameter yields 0, which
        // is still sent as the id.
        var shiftEmployeeId = Convert.ToInt32((sender as Button).CommandParameter);

        // ✅ Begin loading spin.
        employeeShiftsViewModel.Busy = true;

        // 🚀 Navigate.
        await NavigationService.NavigateTo($"LinkedShifts?shiftEmployeeId={shiftEmployeeId}");

        // 🏁 End loading spin.
        employeeShiftsViewModel.Busy = false;
    }

    async void btnDetails_Clicked(object sender, EventArgs e)
    {
        // CommandParameter is bound to the row itself.
        var shift = (sender as Button).CommandParameter as ShiftEmployeeViewModel;

        // Busy is cleared only after the awaited navigation completes.
        employeeShiftsViewModel.Busy = true;
        await NavigationService.NavigateTo($"ShiftDetails?shiftId={shift.ShiftId}&shiftEmployeeId={shift.ShiftEmployeeId}");
        employeeShiftsViewModel.Busy = false;
    }
}
