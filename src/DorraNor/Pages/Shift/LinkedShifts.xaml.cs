/*
 * Shows the linked shifts for one shift employee, whose id arrives as a string query value through
 * Shell navigation. On each appearance the view model gets that id and is loaded, and it is
 * unloaded whenever the page disappears. A details button reads its item from its CommandParameter
 * and navigates to shift details, with the view model marked busy until that navigation call
 * finishes.
 */
using DorraNor.Services;
using DorraNor.ViewModels.Shift;

namespace DorraNor.Pages.Shift;

[QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
public partial class LinkedShifts : ContentPage
{
    string shiftEmployeeId;
    public string ShiftEmployeeId
    {
        get => shiftEmployeeId;
        set
        {
            // Skipping equal values avoids a change notification when the same query value is
            // applied again.
            if (shiftEmployeeId == value)
                return;

            shiftEmployeeId = value;
            OnPropertyChanged(nameof(ShiftEmployeeId));
        }
    }

    private readonly LinkedShiftListViewModel linkedShiftListViewModel;

    public LinkedShifts()
	{
		InitializeComponent();

		linkedShiftListViewModel = new LinkedShiftListViewModel();
        this.BindingContext = linkedShiftListViewModel;
        Shell.SetNavBarIsVisible(this, false);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Nothing loads without a query value, and the id must be set before OnLoad;
        // Convert.ToInt32 throws on a non-numeric string.
        if (!string.IsNullOrEmpty(ShiftEmployeeId))
        {
            linkedShiftListViewModel.ShiftEmployeeId = Convert.ToInt32(ShiftEmployeeId);
            linkedShiftListViewModel.OnLoad();
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        linkedShiftListViewModel.OnUnload();
    }

    private async void btnDetails_Clicked(object sender, EventArgs e)
    {
        var button = sender as Button;
        var linkedShiftItem = button.CommandParameter as LinkedShiftItemViewModel;

        linkedShiftListViewModel.Busy = true;
        // An item with ShiftId 5 and ShiftEmployeeId 12 builds the route
        // "ShiftDetails?shiftId=5&shiftEmployeeId=12".
        await NavigationService.NavigateTo($"ShiftDetails?shiftId={linkedShiftItem.ShiftId}&shiftEmployeeId={linkedShiftItem.ShiftEmployeeId}");
        linkedShiftListViewModel.Busy = false;
    }

    private async void btnBack_Clicked(object sender, EventArgs e)
    {
        await NavigationService.NavigateTo("..");
    }
}
