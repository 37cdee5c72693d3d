/*
 * Loads the shifts linked to one shift employee record and shows them as
 * LinkedShiftItemViewModels. ShiftEmployeeId must be set before the view loads, because OnLoad
 * fetches with it straight away. GetLinkedShifts is the Busy-guarded path used on load, while
 * RefreshLinkedShiftsCommand fetches without that guard and clears Refreshing afterwards. A failed
 * fetch reports the error and leaves the current list unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using MvvmHelpers;
using RennoNia.Models;
using RennoNia.Models.Shift;
using DorraNor;
using DorraNor.ApplicationModule;

namespace DorraNor.ViewModels.Shift
{
	public class LinkedShiftListViewModel:ViewModelBase
	{
		/// <summary>
		/// Public field read each time a request is built. Changing it triggers no reload, so a new
		/// value takes effect on the next load or refresh.
		/// </summary>
		public int ShiftEmployeeId;
		private ObservableRangeCollection<LinkedShiftItemViewModel> linkedShifts;
		private ICommand refreshLinkedShiftsCommand;
		public ObservableRangeCollection<LinkedShiftItemViewModel> LinkedShifts { get { return linkedShifts; } set { if (Equals(linkedShifts, value)) return; linkedShifts = value; OnPropertyChanged(nameof(LinkedShifts)); } }
		public ICommand RefreshLinkedShiftsCommand { get { return refreshLinkedShiftsCommand; } set { if (Equals(refreshLinkedShiftsCommand, value)) return; refreshLinkedShiftsCommand = value; OnPropertyChanged(nameof(RefreshLinkedShiftsCommand)); } }

		readonly ApplicationContext applicationContext;

		public LinkedShiftListViewModel()
		{
			applicationContext = new ApplicationContext();
		
			Initialise();
		}

		public override async void OnLoad()
		{
			base.OnLoad();
			await GetLinkedShifts();
		}
		public override void OnUnload()
		{
			base.OnUnload();
		}

		void Initialise()
		{
			LinkedShifts = new ObservableRangeCollection<LinkedShiftItemViewModel>();
			Refreshing = false;
			RegisterCommands();

		}

		public async Task GetLinkedShifts()
		{
			ClearMessage();
			// Overlapping loads are dropped, after the message has already been cleared.
			if (Busy) return;
			if (IsConnected)
			{
				Busy = true;
				LinkedShiftListModel model = await GetLinkedShiftList();
				if (model != null)
					UpdateLinkedShifts(model);
				Busy = false;
			}
			else
			{
				SetMessage("Network connection required.", true);
			}
		}
	

		private async Task<LinkedShiftListModel> GetLinkedShiftList()
		{
			var request = new LinkedShiftListRequest();
			request.ShiftEmployeeId = ShiftEmployeeId;

			var result = await applicationContext.shiftController.GetLinkedShiftList(request);
			if (result.IsSuccess)
			{
				return result.Model;
			}
		
			// Every failure goes to HandleAPIError, including the background connection errors
			// that the employee shift list filters out.
			HandleAPIError(result.ScriptException);

			return null;
		}

		private void UpdateLinkedShifts(LinkedShiftListModel model)
		{
			List<LinkedShiftItemViewModel> shifts = new List<LinkedShiftItemViewModel>();
			// Iterating a null LinkedShifts would throw here, while an empty list empties the
			// collection.
			foreach (var employeeModel in model.LinkedShifts)
			{
				LinkedShiftItemViewModel employeeViewModel = new LinkedShiftItemViewModel();
				employeeViewModel.Update(employeeModel);
				shifts.Add(employeeViewModel);
			}

			LinkedShifts.ReplaceRange(shifts);
		}

		private async Task RefreshLinkedShifts()
		{
			ClearMessage();
			if (IsConnected)
			{
				LinkedShiftListModel model = await GetLinkedShiftList();
				if (model != null)
					UpdateLinkedShifts(model);

				// Refreshing is cleared whether or not the fetch succeeded, and the offline branch
				// clears it as well.
				Refreshing = false;
			}
			else
			{
				Refreshing = false;
				SetMessage("Network connection is required.", true);
			}
		}
		private void RegisterCommands()
		{
			RefreshLinkedShiftsCommand = new Command(async () =>
			{
				await RefreshLinkedShifts();
			});
		}
	}
}
