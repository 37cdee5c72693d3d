/*
 * Shows an employee's SMS messages through a view model the page creates and binds itself. The
 * messages are fetched each time the page appears, and a tapped message is handed to the view
 * model for acknowledgement.
 */
using RennoNia.Models.SMS;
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

        // This runs on every appearance, so returning to the page fetches the messages again.
        await employeeSMSViewModel.GetEmployeeSMSModel();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    private async void btnAcknowledgeSMS_Clicked(object sender, EventArgs e)
    {
        // CommandParameter is bound to the message; the button shows only while it awaits
        // acknowledgement.
        await employeeSMSViewModel.AcknowledgeSMS((sender as Button).CommandParameter as SMSModel);
    }
}
