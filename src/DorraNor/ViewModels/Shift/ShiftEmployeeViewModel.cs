/*
 * Turns a ShiftEmployeeModel into bindable properties and, for rows of the employee's own shift
 * list, lets the employee confirm or decline that shift. Update copies the model field by field,
 * blanking dates that match the shift date and depot fields for employees who meet at the site.
 * The two commands share one method, AnswerShift, which uses the owning list view model for busy
 * state and messages, calls the shift controller, and on success broadcasts a message so the list
 * can reload. A row built with the parameterless constructor has no list or commands, so it can
 * only display data.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift;
using DorraNorCore.Messages;
using DorraNor.ApplicationModule;

namespace DorraNor.ViewModels.Shift
{
	/// <summary>
	/// One employee on one shift, copied from the model by Update: a row of the employee's shift
	/// list, where the shift can be confirmed or declined, or a member of a shift's team.
	/// </summary>
	public class ShiftEmployeeViewModel:ViewModelBase
	{
		/// <summary>
		/// Each setter returns early when the value is unchanged, so bindings are told only of real
		/// changes; strings compare ordinally, so a change in letter case counts as a change.
		/// </summary>
		private int shiftEmployeeId;
		public int ShiftEmployeeId { get { return shiftEmployeeId; } set { if (shiftEmployeeId == value) return; shiftEmployeeId = value; OnPropertyChanged(nameof(ShiftEmployeeId)); } }

		private int shiftId;
		public int ShiftId { get { return shiftId; } set { if (shiftId == value) return; shiftId = value; OnPropertyChanged(nameof(ShiftId)); } }

		private DateTime? shiftDate;
		public DateTime? ShiftDate { get { return shiftDate; } set { if (Equals(shiftDate, value)) return; shiftDate = value; OnPropertyChanged(nameof(ShiftDate)); } }

		private string shiftType;
		public string ShiftType { get { return shiftType; } set { if (string.Equals(shiftType, value, StringComparison.Ordinal)) return; shiftType = value; OnPropertyChanged(nameof(ShiftType)); } }

		private string client;
		public string Client { get { return client; } set { if (string.Equals(client, value, StringComparison.Ordinal)) return; client = value; OnPropertyChanged(nameof(Client)); } }

		private string location;
		public string Location { get { return location; } set { if (string.Equals(location, value, StringComparison.Ordinal)) return; location = value; OnPropertyChanged(nameof(Location)); } }

		private string employeeName;
		public string EmployeeName { get { return employeeName; } set { if (string.Equals(employeeName, value, StringComparison.Ordinal)) return; employeeName = value; OnPropertyChanged(nameof(EmployeeName)); } }

		private string phoneNumber;
		public string PhoneNumber { get { return phoneNumber; } set { if (string.Equals(phoneNumber, value, StringComparison.Ordinal)) return; phoneNumber = value; OnPropertyChanged(nameof(PhoneNumber)); } }

		private bool hidePhoneNumber;
		public bool HidePhoneNumber { get { return hidePhoneNumber; } set { if (Equals(hidePhoneNumber, value)) return; hidePhoneNumber = value; OnPropertyChanged(nameof(HidePhoneNumber)); } }

		private string license;
		public string License { get { return license; } set { if (string.Equals(license, value, StringComparison.Ordinal)) return; license = value; OnPropertyChanged(nameof(License)); } }

		private bool supervisor;
		public bool Supervisor { get { return supervisor; } set { if (Equals(supervisor, value)) return; supervisor = value; OnPropertyChanged(nameof(Supervisor)); } }

		private bool teamLeader;
		public bool TeamLeader { get { return teamLeader; } set { if (Equals(teamLeader, value)) return; teamLeader = value; OnPropertyChanged(nameof(TeamLeader)); } }

		private bool meetAtSite;
		public bool MeetAtSite { get { return meetAtSite; } set { if (Equals(meetAtSite, value)) return; meetAtSite = value; OnPropertyChanged(nameof(MeetAtSite)); } }

		private string meetAtSiteText;
		public string MeetAtSiteText { get { return meetAtSiteText; } set { if (string.Equals(meetAtSiteText, value, StringComparison.Ordinal)) return; meetAtSiteText = value; OnPropertyChanged(nameof(MeetAtSiteText)); } }

		private string meetingDateText;
		public string MeetingDateText { get { return meetingDateText; } set { if (string.Equals(meetingDateText, value, StringComparison.Ordinal)) return; meetingDateText = value; OnPropertyChanged(nameof(MeetingDateText)); } }

		private string depotStartDateText;
		public string DepotStartDateText { get { return depotStartDateText; } set { if (string.Equals(depotStartDateText, value, StringComparison.Ordinal)) return; depotStartDateText = value; OnPropertyChanged(nameof(DepotStartDateText)); } }

		private string depotStartTime;
		public string DepotStartTime { get { return depotStartTime; } set { if (string.Equals(depotStartTime, value, StringComparison.Ordinal)) return; depotStartTime = value; OnPropertyChanged(nameof(DepotStartTime)); } }

		private string siteStartDateText;
		public string SiteStartDateText { get { return siteStartDateText; } set { if (string.Equals(siteStartDateText, value, StringComparison.Ordinal)) return; siteStartDateText = value; OnPropertyChanged(nameof(SiteStartDateText)); } }

		private string siteStartTime;
		public string SiteStartTime { get { return siteStartTime; } set { if (string.Equals(siteStartTime, value, StringComparison.Ordinal)) return; siteStartTime = value; OnPropertyChanged(nameof(SiteStartTime)); } }

		private bool confirmed;
		public bool Confirmed { get { return confirmed; } set { if (Equals(confirmed, value)) return; confirmed = value; OnPropertyChanged(nameof(Confirmed)); } }

		private bool declined;
		public bool Declined { get { return declined; } set { if (Equals(declined, value)) return; declined = value; OnPropertyChanged(nameof(Declined)); } }

		private bool cancelled;
		public bool Cancelled { get { return cancelled; } set { if (Equals(cancelled, value)) return; cancelled = value; OnPropertyChanged(nameof(Cancelled)); } }

		private bool acknowledged;
		public bool Acknowledged { get { return acknowledged; } set { if (Equals(acknowledged, value)) return; acknowledged = value; OnPropertyChanged(nameof(Acknowledged)); } }

		private string cancelledDateTime;
		public string CancelledDateTime { get { return cancelledDateTime; } set { if (string.Equals(cancelledDateTime, value, StringComparison.Ordinal)) return; cancelledDateTime = value; OnPropertyChanged(nameof(CancelledDateTime)); } }

		private string cancelledText;
		public string CancelledText { get { return cancelledText; } set { if (string.Equals(cancelledText, value, StringComparison.Ordinal)) return; cancelledText = value; OnPropertyChanged(nameof(CancelledText)); } }

		private bool hasLinkedShifts;
		public bool HasLinkedShifts { get { return hasLinkedShifts; } set { if (Equals(hasLinkedShifts, value)) return; hasLinkedShifts = value; OnPropertyChanged(nameof(HasLinkedShifts)); } }

		/// <summary>
		/// A shift that is not cancelled still waits for the employee to confirm or decline it.
		/// Read when the row is built; rows are rebuilt when the list reloads.
		/// </summary>
		public bool NeedsAccepting => !Cancelled && !Confirmed && !Declined;

		private ICommand confirmShiftCommand;
		public ICommand ConfirmShiftCommand { get { return confirmShiftCommand; } set { if (Equals(confirmShiftCommand, value)) return; confirmShiftCommand = value; OnPropertyChanged(nameof(ConfirmShiftCommand)); } }

		private ICommand declineShiftCommand;
		public ICommand DeclineShiftCommand { get { return declineShiftCommand; } set { if (Equals(declineShiftCommand, value)) return; declineShiftCommand = value; OnPropertyChanged(nameof(DeclineShiftCommand)); } }

		/// <summary>
		/// Both are null for a team-member row, which is why that row never registers commands.
		/// </summary>
		readonly ApplicationContext applicationContext;
		readonly EmployeeShiftsViewModel employeeShiftsViewModel;

		/// <summary>
		/// A team member of a shift's details; it has no actions.
		/// </summary>
		public ShiftEmployeeViewModel()
		{
		}

		/// <summary>
		/// A row of the employee's shift list; busy state and messages show on the list.
		/// </summary>
		public ShiftEmployeeViewModel(ApplicationContext applicationContext, EmployeeShiftsViewModel employeeShiftsViewModel)
		{
			// The list view model is stored before the commands exist, because both commands act
			// on it.
			this.applicationContext = applicationContext;
			this.employeeShiftsViewModel = employeeShiftsViewModel;
			RegisterCommands();
		}

		/// <summary>
		/// Call this after construction and again whenever fresh data arrives; every property is
		/// overwritten, so no value from a previous model survives.
		/// </summary>
		public void Update(ShiftEmployeeModel model)
		{
			ShiftEmployeeId = model.ShiftEmployeeID;
			ShiftId = model.ShiftId;
			// The shift date is the only date converted to DateTime; the other dates stay as text
			// for display.
			ShiftDate = model.ShiftDate.ToDateTime();
			ShiftType = model.ShiftType;
			Client = model.Client;
			Location = model.Location;
			EmployeeName = model.EmployeeName;
			PhoneNumber = model.PhoneNumber;
			HidePhoneNumber = model.HidePhoneNumber;
			License = model.License;
			Supervisor = model.Supervisor;
			TeamLeader = model.TeamLeader;
			MeetAtSite = model.MeetAtSite;
			MeetAtSiteText = model.MeetAtSiteText;
			// Dates are shown only when they differ from the shift date; an employee who meets at
			// the site has no depot start.
			MeetingDateText = model.MeetingDateText != model.ShiftDate ? model.MeetingDateText : string.Empty;
			// The || binds tighter than ?:, so the date is blanked when the employee meets at the
			// site or the depot date equals the shift date. A depot start on the day before the
			// shift keeps its date text; one on the shift day shows none.
			DepotStartDateText = model.MeetAtSite || model.DepotStartDate == model.ShiftDate ? string.Empty : model.DepotStartDate;
			// The site start time is kept in every case below, while the depot time is blanked for
			// meet-at-site employees.
			DepotStartTime = model.MeetAtSite ? string.Empty : model.StartDepotTimeText;
			SiteStartDateText = model.SiteStartDate != model.ShiftDate ? model.SiteStartDate : string.Empty;
			SiteStartTime = model.StartSiteTimeText;
			Confirmed = model.Confirmed;
			Declined = model.Declined;
			Cancelled = model.Cancelled;
			Acknowledged = model.Acknowledged;
			CancelledDateTime = model.CancelledDateTime;
			CancelledText = model.CancelledText;
			// A count of 0 gives false, and any positive count, such as 2, gives true.
			HasLinkedShifts = model.LinkedShiftCount > 0;
		}

		/// <summary>
		/// Sends the answer to the server; on success the message tells the list page, which
		/// reloads the list so the row shows the new state.
		/// </summary>
		private async Task AnswerShift(bool confirm)
		{
			// The message is cleared before the busy check, so even a tap rejected as busy removes
			// the previous message.
			employeeShiftsViewModel.ClearMessage();
			if (employeeShiftsViewModel.Busy) return;
			// When offline, no request is sent and Busy is never set, so the user can tap again
			// once connected.
			if (IsConnected)
			{
				employeeShiftsViewModel.Busy = true;

				// The request carries only the shift-employee id; confirm and decline send the
				// same request type to different controller calls.
				var request = new ShiftEmployeeConfirmationRequest();
				request.ShiftEmployeeId = ShiftEmployeeId;
				var result = confirm
					? await applicationContext.shiftController.ConfirmShiftEmployee(request)
					: await applicationContext.shiftController.DeclineShiftEmployee(request);

				// Cleared before the message, so the reload it starts is not skipped as busy.
				employeeShiftsViewModel.Busy = false;

				if (result.IsSuccess)
				{
					// The id travels as text, so an id of 42 is sent as "42"; receivers compare it
					// as a string.
					if (confirm)
						WeakReferenceMessenger.Default.Send(new ConfirmShiftMessage(ShiftEmployeeId.ToString()));
					else
						WeakReferenceMessenger.Default.Send(new DeclineShiftMessage(ShiftEmployeeId.ToString()));
				}
				else
				{
					// On failure no message is sent, so the list does not reload and the row keeps
					// its previous state.
					employeeShiftsViewModel.HandleAPIError(result.ScriptException);
				}
			}
			else
			{
				employeeShiftsViewModel.SetMessage("Network connection required.", true);
			}
		}

		/// <summary>
		/// Called only from the list-row constructor, so team-member rows leave both commands null.
		/// </summary>
		private void RegisterCommands()
		{
			// Both lambdas await the same method and differ only in the flag they pass.
			ConfirmShiftCommand = new Command(async () =>
			{
				await AnswerShift(true);
			});

			DeclineShiftCommand = new Command(async () =>
			{
				await AnswerShift(false);
			});
		}
	}
}
