using RennoNia.Models.Core;
using VelreTec.ViewModels.Employee.Availability;

namespace DorraNor.Pages.Employee;

public partial class EmployeeAvailability : ContentPage
{
    private readonly EmployeeAvailabilityListViewModel employeeAvailabilityListViewModel;

    public EmployeeAvailability()
    {
        InitializeComponent();
        employeeAvailabilityListViewModel = new();
        BindingContext = employeeAvailabilityListViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        employeeAvailabilityListViewModel.OnLoad();
    }

    private async void btnSaveAvailability_Clicked(object sender, EventArgs e)
    {
        // CommandParameter is bound to the row's EmployeeAvailability; the button shows only while
        // the row's day or night differs from what was saved.
        await employeeAvailabilityListViewModel.UpdateEmployeeAvailability((sender as Button).CommandParameter as LinkedItem);
    }
}
