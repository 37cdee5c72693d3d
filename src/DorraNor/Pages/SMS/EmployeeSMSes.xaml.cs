using DorraNor.ViewModels.SMS;

namespace DorraNor.Pages.SMS;

public partial class EmployeeSMSes : ContentPage
{
    private readonly EmployeeSMSViewModel employeeSMSViewModel;

    public EmployeeSMSes()
    {
        InitializeComponent();

        employeeSMSViewModel = new EmployeeSMSViewModel();
        BindingContext = employeeSMSViewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        await employeeSMSViewModel.GetEmployeeSMSModel();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }
}
