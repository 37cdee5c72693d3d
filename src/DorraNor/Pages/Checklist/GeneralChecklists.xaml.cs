/*
 * A page that creates its own checklist view model, binds to it, and turns button taps into
 * navigation, deletion, starting a checklist or report actions. On appearing it loads the view
 * model unless LoadOnAppearing is false, in which case it only sets the flag back so the next
 * appearance loads. It then registers for OnChecklistCreatedMessage, and unregisters on
 * disappearing, so a created checklist is opened only while this page is shown. Each navigation
 * sets Busy before awaiting and clears it afterwards.
 */
using CommunityToolkit.Mvvm.Messaging;

using System.Linq;

using Microsoft.Maui.Controls;

using RennoNia.Models.Extensions;

using DorraNor.Services;
using DorraNor.ViewModels.Checklist;
using DorraNor.Validations;

using DorraNorCore.Messages;

namespace DorraNor.Pages.Checklist;

public partial class GeneralChecklists : ContentPage
{

	#region Fields 

	/// <summary>
	/// Created once in the constructor and also set as BindingContext, so the handlers act on the
	/// same instance the page displays.
	/// </summary>
	private readonly GeneralChecklistViewModel generalChecklistViewModel;

	#endregion
	#region Constructor 

	/// <summary>
	/// Initilizes the page
	/// </summary>
	public GeneralChecklists()
	{
		InitializeComponent();

		this.generalChecklistViewModel = new GeneralChecklistViewModel();
		this.BindingContext = generalChecklistViewModel;

	}

	#endregion

	#region Overrides

	protected override void OnAppearing()
	{
		base.OnAppearing();

		// do the loading if required
		if (this.generalChecklistViewModel.LoadOnAppearing)
		{
			this.generalChecklistViewModel.OnLoad();
		}
		else
			this.generalChecklistViewModel.LoadOnAppearing = true;

		// catch the nav. messages
		RegisterSubscription();

	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();

		//// stop receiving messages
		DisposeSubscription();
	}

	#endregion
	#region Subscriptions
	private void RegisterSubscription()
	{
		// register a subscription to the message  
		WeakReferenceMessenger.Default.Register<OnChecklistCreatedMessage>(this, async (r, m) =>
		{
			this.generalChecklistViewModel.Busy = true;
			// The message value becomes the query string; a value of 42 gives RouteNames.Checklist
			// followed by "?checklistId=42".
			await NavigationService.NavigateTo(RouteNames.Checklist + $"?checklistId={m.Value}");
			this.generalChecklistViewModel.Busy = false;
		});
	}


	private void DisposeSubscription()
	{
		// Removes this page's handler for this message type, so nothing navigates from here after
		// the page disappears.
		WeakReferenceMessenger.Default.Unregister<OnChecklistCreatedMessage>(this);
	}

	#endregion
	private async void EditChecklistItem_Clicked(object sender, EventArgs e)
	{

		// The checklist id comes from the tapped button's CommandParameter, then follows the same
		// route and Busy pattern as the created-message handler.
		var checklistId = (sender as Button).CommandParameter.GetValue<int>();
		this.generalChecklistViewModel.Busy = true;
		await NavigationService.NavigateTo(RouteNames.Checklist + $"?checklistId={checklistId}");
		this.generalChecklistViewModel.Busy = false;

	}
	private async void DeleteChecklistItem_Clicked(object sender, EventArgs e)
	{
		// DisplayAlert returns true only for the "Yes" button, so the checklist is deleted only on
		// confirmation.
		bool r = await DisplayAlert("Delete", $"Are you sure you want to delete this checklist?", "Yes", "No");
		if (r)
		{
			var checklistId = (sender as Button).CommandParameter.GetValue<int>();
			await generalChecklistViewModel.DeleteChecklist(checklistId);
		}
	}


	private async void btnStart_Clicked(object sender, EventArgs e)
	{
		var templateItem = this.generalChecklistViewModel.SelectedChecklistTemplateItem;
		// When Validate returns false, nothing is started.
		if (templateItem.Validate())
		{
			// The shift prompt appears only if the selected template is marked Selected and the
			// employee has at least one active shift; otherwise the checklist starts at once.
			if (templateItem.Value.Selected && (generalChecklistViewModel.EmployeeActiveShifts > 0))
			{
				string message = "It looks like there is a shift that this Checklist could be attached to." + System.Environment.NewLine + System.Environment.NewLine +
					"Do you want to attach the Checklist to a Shift, or continue to create this as a Non - Shift Checklist?";

				// The accept button is the non-shift option, so true starts the checklist, while
				// false only shows instructions and creates nothing.
				bool r = await DisplayAlert("Start Checklist Confirmation", message, "Continue with Non-Shift Checklist", "Create Checklist Attached to Shift");
				if (r)
				{
					await generalChecklistViewModel.StartNewChecklist();
				}
				else
				{
					await DisplayAlert("Create Shift Checklist", "Please go to the Shift list and select the appropriate Shift, then start the Checklist using the tick button at the top right of the Shift Details page.", "Ok");
				}
			}
			else
			{
                await generalChecklistViewModel.StartNewChecklist();
            }
		}
	}

	/// <summary>
	/// Performs an action on a generated document, view/external app/download
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	private async void btnChecklistDocumentAction_Clicked(object sender, EventArgs e)
	{
		// Read as a nullable int, so a null parameter leads to no action.
		var checklistId = (sender as Button).CommandParameter.GetValue<int?>();

		if (checklistId != null)
		{
			GeneralChecklistViewModel vm = (this.BindingContext as GeneralChecklistViewModel)!;

			// Check for the item with a matching Id
			var checklistItem = vm.ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);

			// The item exists in the collection
			if (checklistItem != null)
			{
				const string CancelText = "Cancel";
				const string ViewOption = "View";
				const string ViewExternalOption = "View in external app";
				const string DownloadOption = "Download";

				// The sheet returns the chosen label, so Cancel or a dismissed sheet falls to the
				// default case; the title is empty when the file name is null.
				var result = await Shell.Current.DisplayActionSheet(checklistItem.ChecklistReportFileName ?? "", CancelText, null, new[] { ViewOption, ViewExternalOption, DownloadOption });

				switch (result)
				{
					case ViewOption:

						// Each command receives the checklist id, and one left unset is skipped by
						// the null-conditional call.
						vm.ViewChecklistReportCommand?.Execute(checklistId);
						break;
					case ViewExternalOption:

						vm.OpenChecklistReportInAppCommand?.Execute(checklistId);
						break;
					case DownloadOption:

						vm.SaveChecklistReportCommand?.Execute(checklistId);
						break;
					default:
						break;
				}
			}
		}
	}
}
