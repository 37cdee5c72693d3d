/*
 * Fetches the employee's shifts for today onward from the shift controller and wraps each one in a
 * ShiftEmployeeViewModel. Each child shares this view model's ApplicationContext and holds a
 * reference back to it, and the new items replace Shifts in one step. Loading runs on OnLoad
 * through GetShifts, which is guarded by Busy, or through RefreshShiftsCommand, which skips that
 * guard and clears Refreshing instead. A successful load also recomputes the app icon badge and
 * sets NoShiftMessage when the list is empty. A failed fetch leaves the previous list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using MvvmHelpers;
using RennoNia.Models;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift;
using DorraNor.ApplicationModule;
using DorraNor.Notifications;

namespace DorraNor.ViewModels.Shift
{
	public class EmployeeShiftsViewModel:ViewModelBase
	{
		private ObservableRangeCollection<ShiftEmployeeViewModel> shifts;
		private string noShiftMessage;
		private ICommand refreshShiftsCommand;

		public ObservableRangeCollection<ShiftEmployeeViewModel> Shifts { get { return shifts; } set { if (Equals(shifts, value)) return; shifts = value; OnPropertyChanged(nameof(Shifts)); } }
		public string NoShiftMessage { get { return noShiftMessage; } set { if (string.Equals(noShiftMessage, value, StringComparison.Ordinal)) return; noShiftMessage = value; OnPropertyChanged(nameof(NoShiftMessage)); } }
		public ICommand RefreshShiftsCommand { get { return refreshShiftsCommand; } set { if (Equals(refreshShiftsCommand, value)) return; refreshShiftsCommand = value; OnPropertyChanged(nameof(RefreshShiftsCommand)); } }

		/// <summary>
		/// Created once per view model and passed to every child ShiftEmployeeViewModel, so all of
		/// them work through the same context object.
		/// </summary>
		readonly ApplicationContext applicationContext;

		public EmployeeShiftsViewModel()
		{
			applicationContext = new ApplicationContext();
			Initialise();
		}

		public override async void OnLoad()
		{
			base.OnLoad();
			await GetShifts();
		}
		public override void OnUnload()
		{
			base.OnUnload();
		}

		void Initialise()
		{
			Shifts = new ObservableRangeCollection<ShiftEmployeeViewModel>();
			Refreshing = false;
			RegisterCommands();

		}

		public async Task GetShifts()
		{
			ClearMessage();
			// A call made while a load is running returns at once, after it has already cleared
			// the message above.
			if (Busy) return;
			if (IsConnected)
			{
				Busy = true;
				List<ShiftEmployeeModel> models = await GetShiftList();
				// Null means the fetch failed, so the old list and badge stay as they were.
				if (models != null)
					UpdateShifts(models);
				Busy = false;
			}
			else
			{
				SetMessage("Network connection required.", true);
			}
		}
	
		//Combine all count into one, so we can modify the app icon red dot indicator
		public void SetBadgeNumber()
		{
			// The counts overlap. A shift that is not cancelled, confirmed, declined or
			// acknowledged adds one to each of the first two counts, so it contributes 2 to the
			// total.
			int shiftNeedsAccepting = Shifts.Count(s => !s.Cancelled && !s.Confirmed && !s.Declined);
			int shiftCancellationPendingAck = Shifts.Count(s => !s.Cancelled && !s.Acknowledged);
			int shiftCancelled = Shifts.Count(s => s.Cancelled && !s.Acknowledged);

			var combinedCount = shiftNeedsAccepting + shiftCancellationPendingAck + shiftCancelled;

			//Send out the combined count to update the app icon
			DependencyService.Get<IPushNotificationService>().SetBadgeNumber(combinedCount);
		}

		private async Task<List<ShiftEmployeeModel>> GetShiftList()
		{
			var request = new ShiftEmployeeRequest();
			// The request carries today's date formatted with Constants.InternationalDateFormat
			// and includes future shifts, while linked shifts are excluded from this list.
			request.RequestedDate = DateTime.Now.Date.ToDateString(Constants.InternationalDateFormat);
			request.IncludeFutureShifts = true;
			request.ExcludeLinkedShifts = true;

			var result = await applicationContext.shiftController.GetShifts(request);
			if (result.IsSuccess)
			{
				return result.Model;
			}

			//This check is necessary since iOS will return this error code when the app is in the background
			if (!IsiOSBackgroundConnectionError(result.ScriptException?.Message))
				HandleAPIError(result.ScriptException);
			return null;
		}

		private void UpdateShifts(List<ShiftEmployeeModel> shiftEmployeeModels)
		{
			List<ShiftEmployeeViewModel> shifts = new List<ShiftEmployeeViewModel>();
			foreach (var model in shiftEmployeeModels)
			{
				ShiftEmployeeViewModel shiftEmployeeViewModel = new ShiftEmployeeViewModel(applicationContext, this);
				shiftEmployeeViewModel.Update(model);
				shifts.Add(shiftEmployeeViewModel);
			}

			// ReplaceRange swaps the whole contents in one collection change rather than one
			// notification per item.
			Shifts.ReplaceRange(shifts);
			SetBadgeNumber();

			NoShiftMessage = shifts.Any() ? string.Empty : "You have no pending shifts.";
		}

		private async Task RefreshShifts()
		{
			ClearMessage();
			if (IsConnected)
			{
				List<ShiftEmployeeModel> models = await GetShiftList();
				if (models != null)
					UpdateShifts(models);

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

		bool IsiOSBackgroundConnectionError(string message)
		{
			if (!string.IsNullOrEmpty(message))
			{
				// Lower-casing makes the substring checks case-insensitive. A null or empty
				// message is never treated as a background error.
				message = message.ToLower();
				//-1003 (no connection in iOS background)
				if (message.Contains("code=53") || message.Contains("code=-1003") || message.Contains("code=-1005"))
					return true;
			}

			return false;
		}

		private void RegisterCommands()
		{
			RefreshShiftsCommand = new Command(async () =>
			{
				await RefreshShifts();
			});
		}
	}
}
