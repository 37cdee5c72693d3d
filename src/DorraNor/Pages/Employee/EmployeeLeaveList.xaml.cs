/*
 * Builds one view model, binds the page to it, and has it load each time the page appears. Button
 * handlers read the tapped button's CommandParameter: add and edit open the leave entry route, and
 * delete asks for confirmation before passing an integer id to the view model.
 */
using System;
using RennoNia.Models.Core;
using RennoNia.Models.Extensions;
using DorraNor.Services;
using DorraNor.ViewModels.Employee;

namespace DorraNor.Pages.Employee;

public partial class EmployeeLeaveList : ContentPage
{
    private readonly EmployeeLeaveListViewModel employeeLeaveListViewModel;

    public EmployeeLeaveList()
	{
		InitializeComponent();
		employeeLeaveListViewModel = new();
		BindingContext = employeeLeaveListViewModel;
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Reloading here, not in the constructor, refreshes the list whenever the page shows
        // again, such as after returning from the entry page.
        employeeLeaveListViewModel.OnLoad();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    private async void btnAddLeave_Clicked(object sender, EventArgs e)
    {
        // Busy stays set until the awaited navigation call completes.
        employeeLeaveListViewModel.Busy = true;
        await NavigationService.NavigateTo("EmployeeLeaveEntry");
        employeeLeaveListViewModel.Busy = false;
    }

    private async void btnDeleteLeave_Clicked(object sender, EventArgs e)
    {
        bool answer = await DisplayAlert("Delete Leave Request", "Are you sure you want to delete this leave request?", "Yes", "No");
        if (answer == true)
        {
            int id = Convert.ToInt32((sender as Button).CommandParameter);
            await employeeLeaveListViewModel.DeleteLeaveRequest(id);
        }
    }

    private async void btnEditLeave_Clicked(object sender, EventArgs e)
    {
        // The keys "id", "e" and "s" go to ToQueryString, and its result follows the "?" in the
        // route.
        string parameters = ((sender as Button).CommandParameter as LinkedItem).ToQueryString("id", "e", "s");
        await NavigationService.NavigateTo("EmployeeLeaveEntry?" + parameters);
    }
}
