/*
 * Shell page for entering an employee leave request, bound to a view model it creates itself.
 * Shell query values "id", "e" and "s" fill three string properties. On each appearance, if all
 * three are non-empty, they are combined into a linked item on the view model before it loads.
 * Save asks for confirmation and returns to the previous page only when the view model reports
 * success; Cancel returns at once.
 */
using DorraNor.ViewModels.Employee;

namespace DorraNor.Pages.Employee;

[QueryProperty(nameof(RecordId), "id")]
[QueryProperty(nameof(Entity), "e")]
[QueryProperty(nameof(Signature), "s")]
public partial class EmployeeLeaveEntry : ContentPage
{
    public string RecordId
    {
        get => recordId;
        set
        {
            // Ordinal equality skips the change notification when Shell delivers the same value
            // again.
            if (string.Equals(recordId, value, StringComparison.Ordinal))
            {
                return;
            }
            recordId = value;
            OnPropertyChanged(nameof(RecordId));
        }
    }

    private string recordId;

    public string Entity
    {
        get => entity;
        set
        {
            if (string.Equals(entity, value, StringComparison.Ordinal))
            {
                return;
            }
            entity = value;
            OnPropertyChanged(nameof(Entity));
        }
    }

    private string entity;

    public string Signature
    {
        get => signature;
        set
        {
            if (string.Equals(signature, value, StringComparison.Ordinal))
            {
                return;
            }
            signature = value;
            OnPropertyChanged(nameof(Signature));
        }
    }

    private string signature;

    private readonly EmployeeLeaveEntryViewModel employeeLeaveEntryViewModel;
    public EmployeeLeaveEntry()
	{
		InitializeComponent();

        employeeLeaveEntryViewModel = new();
        BindingContext = employeeLeaveEntryViewModel;

        Shell.SetNavBarIsVisible(this, false);
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // With any query value null or empty, the view model keeps its existing item and still
        // loads. An id of "42" becomes 42; a non-numeric id makes Convert.ToInt32 throw
        // FormatException.
        if (!string.IsNullOrEmpty(RecordId) && !string.IsNullOrEmpty(Entity) && !string.IsNullOrEmpty(Signature))
        {
            employeeLeaveEntryViewModel.EmployeeUnavailableItem = new RennoNia.Models.Core.LinkedItem()
            {
                Id = Convert.ToInt32(RecordId),
                Entity = Entity,
                Signature = Signature
            };
        }

        // Runs on every appearance, not just the first.
        employeeLeaveEntryViewModel.OnLoad();
    }

    private async void btnSave_Clicked(object sender, EventArgs e)
    {
        if (await DisplayAlert("Save Leave Request", "Are you sure you want to save this leave request?", "Yes", "No"))
        {
            // A failed save leaves the page open with its entries.
            if (await employeeLeaveEntryViewModel.SaveEmployeeLeave())
            {
                await Services.NavigationService.NavigateTo("..");
            }
        }
    }

    private async void btnCancel_Clicked(object sender, EventArgs e)
    {
        await Services.NavigationService.NavigateTo("..");
    }

}
