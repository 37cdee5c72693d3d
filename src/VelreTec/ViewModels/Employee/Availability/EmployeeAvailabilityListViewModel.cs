/*
 * Shows an employee's availability entries and saves changes made to one entry. Each time the view
 * loads, the entries are fetched from the employee controller and rebuilt as one view model per
 * entry. A save finds the matching view model by id, sends its day and night flags, and on success
 * stores the returned warning and treats the sent flags as the new original values. Loading and
 * saving share the Busy flag: a call made while another is running returns at once and is not
 * queued. Without a network connection, a message is shown and nothing is sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers;
using DorraNor;
using DorraNor.ViewModels;
using RennoNia.Models.Core;
using DorraNor.Services;
using CommunityToolkit.Mvvm.Input;
using RennoNia.Models;
using RennoNia.Models.Employee.Availability;
using RennoNia.Models.Extensions;
using System.Collections.Generic;
using DorraNor.ApplicationModule;

namespace VelreTec.ViewModels.Employee.Availability {
	public class EmployeeAvailabilityListViewModel : ViewModelBase {
		private readonly ApplicationContext applicationContext;

		private ObservableRangeCollection<EmployeeAvailabilityViewModel> availabilities;
		public ObservableRangeCollection<EmployeeAvailabilityViewModel> Availabilities {
			get => availabilities;
			set {
				// If the same collection instance is assigned again, no change notification is
				// raised.
				if (Equals(availabilities, value)) {
					return;
				}

				availabilities = value;
				OnPropertyChanged(nameof(Availabilities));
			}
		}

		public EmployeeAvailabilityListViewModel() {
			applicationContext = new ApplicationContext();
			Initialize();
		}

		/// <summary>
		/// Runs on every load, so returning to the view fetches the list again.
		/// </summary>
		public override async void OnLoad() {
			base.OnLoad();

			await LoadAvailabilities();
		}

		public override void OnUnload() {
			base.OnUnload();
		}

		public async Task UpdateEmployeeAvailability(LinkedItem employeeAvailability) {
			ClearMessage();
			// A save requested during a load or another save is dropped silently.
			if (Busy) return;
			if (IsConnected) {
				if (employeeAvailability.HasValue()) {
					// Ids must be unique in the list, because two matches make SingleOrDefault
					// throw.
					EmployeeAvailabilityViewModel employeeAvailabilityViewModel = Availabilities.SingleOrDefault(a => a.EmployeeAvailability.HasValue() && a.EmployeeAvailability.Id == employeeAvailability.Id);
					// If no view model matches the id, nothing is sent and no message is shown.
					if (employeeAvailabilityViewModel != null) {
						Busy = true;
						// The linked item comes from the caller, but the day and night flags come
						// from the view model's current state.
						SaveEmployeeAvailabilityRequest request = new SaveEmployeeAvailabilityRequest() {
							EmployeeAvailability = employeeAvailability,
							AvailableDay = employeeAvailabilityViewModel.AvailableDay,
							AvailableNight = employeeAvailabilityViewModel.AvailableNight
						};
						APIResult<SaveEmployeeAvailabilityResponse> result = await applicationContext.employeeController.SaveEmployeeAvailability(request);
						if (result.IsSuccess) {
							// Save original value
							employeeAvailabilityViewModel.AvailabilityWarning = result.Model.AvailabilityWarning;
							// Original values are updated only on success, so after a failed save
							// the edited flags still differ from the originals.
							employeeAvailabilityViewModel.AvailableDayOriginalValue = employeeAvailabilityViewModel.AvailableDay;
							employeeAvailabilityViewModel.AvailableNightOriginalValue = employeeAvailabilityViewModel.AvailableNight;
						}
						else {
							HandleAPIError(result.ScriptException);
						}

						// Busy is reset after both success and API failure, so later calls can
						// run.
						Loaded = true;
						Busy = false;
					}
				}
			}
			else {
				SetMessage(DorraNor.Constants.NoNetworkMessage, true);
				return;
			}
		}

		private void Initialize() {
			Availabilities = new ObservableRangeCollection<EmployeeAvailabilityViewModel>();
		}

		private async Task LoadAvailabilities() {
			ClearMessage();
			if (Busy) return;
			if (IsConnected) {
				Busy = true;
				APIResult<EmployeeAvailabilityListModel> apiResult = await applicationContext.employeeController.GetEmployeeAvailability();
				if (apiResult.IsSuccess) {
					Update(apiResult.Model);
				}
				else {
					HandleAPIError(apiResult.ScriptException);
				}

				Loaded = true;
				Busy = false;
			}
			else {
				SetMessage(DorraNor.Constants.NoNetworkMessage, true);
				return;
			}
		}

		private void Update(EmployeeAvailabilityListModel availabilities) {
			Availabilities.Clear();
			// All view models are built first and added with a single ReplaceRange call, in the
			// order the model lists them.
			List<EmployeeAvailabilityViewModel> newItems = new List<EmployeeAvailabilityViewModel>();
			foreach (EmployeeAvailabilityModel availability in availabilities.Availabilities) {
				EmployeeAvailabilityViewModel m = new EmployeeAvailabilityViewModel();
				m.Update(availability);
				newItems.Add(m);
			}

			Availabilities.ReplaceRange(newItems);
		}
	}
}
