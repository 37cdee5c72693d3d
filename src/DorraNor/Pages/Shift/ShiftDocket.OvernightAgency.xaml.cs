/*
 * Handles a click on the shift docket page by opening the overnight submission route and passing
 * the current docket id as a query value.
 */
using Microsoft.Maui.Controls;
using Sentry;
using DorraNor.Services;
using DorraNor.ViewModels.Shift;
using System;

namespace DorraNor.Pages.Shift;

[QueryProperty("ShiftDocketId", "shiftDocketId")]
[QueryProperty("IgnoreIncompleteChecklists", "iic")]
public partial class ShiftDocket : ContentPage
{
	private async void OnOvernightAgencyClicked(object sender, System.EventArgs e)
	{
		// A relative Shell route pushes the page onto the current navigation stack.
		await Shell.Current.GoToAsync($"OvernightSubmission?shiftDocketId={ShiftDocketId}");
	}
}
