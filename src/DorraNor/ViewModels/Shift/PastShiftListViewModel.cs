/*
 * Shows past shifts for one chosen day. Assigning a date to ShiftDate starts a load, and the next
 * and previous commands move that date by a day, so every date change passes through the setter
 * into GetPastShifts. Only days before today are requested. OnLoad loads nothing, so the list
 * stays empty until ShiftDate is first set.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using MvvmHelpers;
using RennoNia.Models;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift;
using DorraNor;
using DorraNor.ApplicationModule;

namespace DorraNor.ViewModels.Shift
{
	public class PastShiftListViewModel:ViewModelBase
	{
		private DateTime? shiftDate;
		public DateTime? ShiftDate
		{
			get { return shiftDate; }
			set
			{
				if (Equals(shiftDate, value)) return;
				shiftDate = value;
				OnPropertyChanged(nameof(ShiftDate));

				// Starts the load without awaiting it, so the setter returns before any results
				// arrive. Setting null starts nothing and leaves the list as it is.
				if(value.HasValue)
					GetPastShifts();
			}
		}

		private ObservableRangeCollection<PastShiftItem> pastShifts;
		public ObservableRangeCollection<PastShiftItem> PastShifts { get { return pastShifts; } set { if (Equals(pastShifts, value)) return; pastShifts = value; OnPropertyChanged(nameof(PastShifts)); } }

		private ICommand nextShiftDateCommand;
		public ICommand NextShiftDateCommand { get { return nextShiftDateCommand; } set { if (Equals(nextShiftDateCommand, value)) return; nextShiftDateCommand = value; OnPropertyChanged(nameof(NextShiftDateCommand)); } }

		private ICommand previousShiftDateCommand;
		public ICommand PreviousShiftDateCommand { get { return previousShiftDateCommand; } set { if (Equals(previousShiftDateCommand, value)) return; previousShiftDateCommand = value; OnPropertyChanged(nameof(PreviousShiftDateCommand)); } }

	

		readonly ApplicationContext applicationContext;

		public PastShiftListViewModel()
		{
			applicationContext = new ApplicationContext();
			Initialise();
		}


		public override void OnLoad()
		{
			base.OnLoad();
		}
		public override void OnUnload()
		{
			base.OnUnload();
		}

		void Initialise()
		{
			PastShifts = new ObservableRangeCollection<PastShiftItem>();
			RegisterCommands();

		}

		private async void GetPastShifts()
		{
			ClearMessage();
			// While a load runs, further date changes update ShiftDate and load nothing here; the
			// running load loads the date selected last when it ends.
			if (Busy) return;
			if (IsConnected)
			{
				// Today and any later day are rejected with a message, and the list keeps its last
				// contents.
				if(ShiftDate.HasValue && ShiftDate.Value < DateTime.Now.Date)
				{
					Busy = true;

					var request = new PastShiftListRequest();
					request.ShiftDate = ShiftDate.ToDateString();
					var result = await applicationContext.shiftController.PastShiftList(request);
					if (result.IsSuccess)
					{
						PastShifts.ReplaceRange(result.Model.PastShifts);
					}
					else
					{
						// A failed call shows the exception's message and keeps the previous list.
						SetMessage(result.ScriptException.Message, true);
					}

					Busy = false;
					// Example: a load for day D is running when the user taps previous twice.
					// ShiftDate becomes D-2, both setter calls return at Busy, and here the
					// request text for D no longer matches, so one more load runs for D-2.
					if (request.ShiftDate != ShiftDate.ToDateString())
						GetPastShifts();
				}
				else
				{
					SetMessage("Invalid shift date. Please select a valid shift date in past.", true);
				}
			
			}
			else
			{
				SetMessage("Network connection required.", true);
			}
		}

		private void RegisterCommands()
		{
			NextShiftDateCommand = new Command(() =>
			{
				if (ShiftDate.HasValue)
					if (ShiftDate.Value.AddDays(1) < DateTime.Now.Date)
						ShiftDate = ShiftDate.Value.AddDays(1);
			});

			PreviousShiftDateCommand = new Command(() =>
			{
				// There is no lower bound going back, and each step triggers a load through the
				// setter.
				if (ShiftDate.HasValue)
					ShiftDate = ShiftDate.Value.AddDays(-1);
			});
		}
	}
}
