using Microsoft.Maui.Controls;
using Sentry;
using DorraNor.Helpers;
using DorraNor.Services;
using DorraNor.ViewModels.Shift;
using System;

namespace DorraNor.Pages.Shift;

[QueryProperty("ShiftDocketId", "shiftDocketId")]
[QueryProperty("IgnoreIncompleteChecklists", "iic")]
public partial class ShiftDocket : ContentPage
{
	public int ShiftDocketId { get; set; } = 0;
	public bool IgnoreIncompleteChecklists { get; set; } = false;

	public ShiftDocket()
	{
		InitializeComponent();
	}

	protected override async void OnAppearing()
	{
		base.OnAppearing();

		// The today check runs only for a positive id; with the default 0 the docket still loads
		// and PullLatest gets 0.
		if (ShiftDocketId > 0)
		{
			try
			{
				// A false result or an exception returns before the overlay shows or the view
				// model binds.
				var checkResult = await Today.checkAndExitIfNotToday(ShiftDocketId);
				if (!checkResult)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
				ToastService.showErrorToast(Constants.GeneralError);
				return;
			}
		}

		BlockingBusyContainer.IsBusy = true;

		var docketViewModel = new ShiftDocketViewModel();
		BindingContext = docketViewModel;

		// The busy overlay stays up until PullLatest finishes; if it throws, IsBusy is never
		// reset.
		await docketViewModel.PullLatest(ShiftDocketId);

		OvernightAgencyLink.IsVisible = docketViewModel.OutsideShift;

		BlockingBusyContainer.IsBusy = false;
	}

	private async void OnOvernightAgencyClicked(object sender, System.EventArgs e)
	{
		await Shell.Current.GoToAsync($"OvernightSubmission?shiftDocketId={ShiftDocketId}");
	}
}
