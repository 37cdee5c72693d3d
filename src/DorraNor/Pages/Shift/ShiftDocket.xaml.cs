/*
 * A Shell page that takes a docket id and a checklist flag from its query string and loads that
 * docket into a view model it creates and binds to itself. On appearing it passes the flag to the
 * view model, registers its message handlers and, when needed, fetches the docket. While visible
 * it handles three messages: approval opens the approval page with the same id and flag,
 * shift-list goes back up, and a concurrency error shows an alert and then reloads. On
 * disappearing it unloads the view model and removes the handlers, so each appearance registers
 * them again.
 */
using CommunityToolkit.Mvvm.Messaging;
using DorraNor.Models;
using DorraNor.Services;
using DorraNorCore.Messages;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
[QueryProperty(nameof(IgnoreIncompleteChecklists), "iic")]
public partial class ShiftDocket : ContentPage
{
    private string shiftDocketId;

    public string ShiftDocketId
    {
        get => shiftDocketId;
        set
        {
            // The ordinal comparison skips the change notification when Shell applies the same
            // query value again.
            if (String.Equals(shiftDocketId, value, StringComparison.Ordinal))
                return;

            shiftDocketId = value;
            OnPropertyChanged(nameof(ShiftDocketId));
        }
    }

    private string ignoreIncompleteChecklists;

    public string IgnoreIncompleteChecklists
    {
        get => ignoreIncompleteChecklists;

        set
        {
            if (String.Equals(ignoreIncompleteChecklists, value, StringComparison.Ordinal))
                return;

            ignoreIncompleteChecklists = value;
            OnPropertyChanged(nameof(IgnoreIncompleteChecklists));
        }
    }

    private readonly ViewModels.Shift.Docket.ShiftDocketViewModel shiftDocketViewModel;

    public ShiftDocket()
    {
        InitializeComponent();

        shiftDocketViewModel = new();

        BindingContext = shiftDocketViewModel;


        Shell.SetNavBarIsVisible(this, false);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (!string.IsNullOrEmpty(IgnoreIncompleteChecklists))
        {
            shiftDocketViewModel.IgnoreIncompleteChecklists = Convert.ToBoolean(IgnoreIncompleteChecklists);
        }

        shiftDocketViewModel.OnLoad();

        RegisterSubscription();

        // The docket is fetched only when an id was passed and the view model is not already
        // Loaded; Convert.ToInt32 throws on a non-numeric id.
        if (!string.IsNullOrEmpty(ShiftDocketId) && !shiftDocketViewModel.Loaded)
        {
            await shiftDocketViewModel.SetShiftDocket(Convert.ToInt32(ShiftDocketId));
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        shiftDocketViewModel.OnUnload();

        DisposeSubscription();
    }

    /// <summary>
    /// WeakReferenceMessenger throws if this page is already registered for a message type, so each
    /// call here must be matched by DisposeSubscription in OnDisappearing.
    /// </summary>
    private void RegisterSubscription()
    {
        WeakReferenceMessenger.Default.Register<LoadDocketApprovalMessage>(this, async (r, m) =>
        {
            // Busy stays true until the navigation finishes.
            shiftDocketViewModel.Busy = true;
            await NavigationService.NavigateTo($"{nameof(ShiftDocketApproval)}?shiftDocketId={shiftDocketViewModel.shiftDocketId}&iic={shiftDocketViewModel.IgnoreIncompleteChecklists}");
            shiftDocketViewModel.Busy = false;
        });

        WeakReferenceMessenger.Default.Register<LoadShiftsMessage>(this, async (r, m) =>
        {
            await NavigateToShiftList();
        });

        WeakReferenceMessenger.Default.Register<DocketConcurrencyErrorMessage>(this, async (r, m) =>
        {
            await DisplayAlert("Concurrency Error", m.Value, "Ok");
            // The docket is fetched again so the page replaces the data that caused the conflict.
            await shiftDocketViewModel.GetShiftDocket();
        });
    }

    private void DisposeSubscription()
    {
        WeakReferenceMessenger.Default.Unregister<LoadDocketApprovalMessage>(this);
        WeakReferenceMessenger.Default.Unregister<LoadShiftsMessage>(this);
        WeakReferenceMessenger.Default.Unregister<DocketConcurrencyErrorMessage>(this);
    }

    private async void btnShiftList_Clicked(object sender, EventArgs e)
    {
        await NavigateToShiftList();
    }

    private async Task NavigateToShiftList()
    {
        // "../.." pops two pages off the Shell navigation stack.
        await NavigationService.NavigateTo("../..");
    }
}
