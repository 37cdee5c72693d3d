/*
 * Sets up the work-time list template, binds a new view model, limits the shift date to yesterday
 * or earlier and preselects it, then reloads the view model each time the page appears.
 */
using DorraNor.ViewModels.Employee;

namespace DorraNor.Pages.Employee;


public partial class EmployeeWorkTime : ContentPage
{
	public EmployeeWorkTime()
	{
		InitializeComponent();
		cvEmployeeWorkTimes.ItemTemplate = CreateWorkTimeItemTemplate();

		var vm = new EmployeeWorkTimeViewModel();
		
		this.BindingContext = vm;
		// Capping the picker at yesterday excludes today and future dates; the default shift date
		// is then read back from this cap.
		dpShiftDate.MaximumDate = DateTime.Now.AddDays(-1).Date;
		vm.ShiftDate = dpShiftDate.MaximumDate;
	}
	
	protected override void OnAppearing()
	{
		base.OnAppearing();
		(this.BindingContext as EmployeeWorkTimeViewModel).OnLoad();
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();	
	}
}
