/*
 * Display model for one linked shift. Update copies a LinkedShiftItem's fields into
 * change-notifying properties and parses the shift date text into a DateTime. The constructor and
 * Initialize do no work, so an instance holds no data until Update is called.
 */
using System;
using Microsoft.Maui.Controls;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift;
using DorraNor;

namespace DorraNor.ViewModels.Shift
{
	public class LinkedShiftItemViewModel:ViewModelBase
	{
		private int shiftEmployeeId;
		public int ShiftEmployeeId { get { return shiftEmployeeId; } set { if (shiftEmployeeId == value) return; shiftEmployeeId = value; OnPropertyChanged(nameof(ShiftEmployeeId)); } }
		/// <summary>
		/// Plain field, unlike the properties around it, so assigning it raises no property change
		/// notification.
		/// </summary>
		public int ShiftId;

		private DateTime? shiftDate;
		public DateTime? ShiftDate { get { return shiftDate; } set { if (Equals(shiftDate, value)) return; shiftDate = value; OnPropertyChanged(nameof(ShiftDate)); } }

		private string client;
		public string Client { get { return client; } set { if (string.Equals(client, value, StringComparison.Ordinal)) return; client = value; OnPropertyChanged(nameof(Client)); } }

		private string meetAtSiteText;
		public string MeetAtSiteText { get { return meetAtSiteText; } set { if (string.Equals(meetAtSiteText, value, StringComparison.Ordinal)) return; meetAtSiteText = value; OnPropertyChanged(nameof(MeetAtSiteText)); } }

		private string meetingDateText;
		public string MeetingDateText { get { return meetingDateText; } set { if (string.Equals(meetingDateText, value, StringComparison.Ordinal)) return; meetingDateText = value; OnPropertyChanged(nameof(MeetingDateText)); } }

		private string location;
		public string Location { get { return location; } set { if (string.Equals(location, value, StringComparison.Ordinal)) return; location = value; OnPropertyChanged(nameof(Location)); } }

		private bool primaryShift;
		public bool PrimaryShift { get { return primaryShift; } set { if (Equals(primaryShift, value)) return; primaryShift = value; OnPropertyChanged(nameof(PrimaryShift)); } }

		private bool linkedShift;
		public bool LinkedShift { get { return linkedShift; } set { if (Equals(linkedShift, value)) return; linkedShift = value; OnPropertyChanged(nameof(LinkedShift)); } }

		private string shiftTeamLeaders;
		public string ShiftTeamLeaders { get { return shiftTeamLeaders; } set { if (string.Equals(shiftTeamLeaders, value, StringComparison.Ordinal)) return; shiftTeamLeaders = value; OnPropertyChanged(nameof(ShiftTeamLeaders)); } }

		private int? shiftTeamSize;
		public int? ShiftTeamSize { get { return shiftTeamSize; } set { if (Equals(shiftTeamSize, value)) return; shiftTeamSize = value; OnPropertyChanged(nameof(ShiftTeamSize)); } }


	

		public LinkedShiftItemViewModel()
		{
			Initialize();
		}

		public void Update(LinkedShiftItem model)
		{
			ShiftEmployeeId = model.ShiftEmployeeId;
			ShiftId = model.ShiftId;
			// The model's shift date is text, parsed here with the ToDateTime extension. The same
			// text is compared with MeetingDateText below.
			ShiftDate = model.ShiftDate.ToDateTime();
			Client = model.Client;
			MeetAtSiteText = model.MeetAtSiteText;
			// MeetingDateText is assigned only when it is non-empty and differs from the shift
			// date text; otherwise the previous value is kept, which is null on a new instance.
			// Example: shift date text X with meeting text X leaves it null, while meeting text Y
			// sets it to Y.
			if (!string.IsNullOrEmpty(model.MeetingDateText) && model.MeetingDateText != model.ShiftDate)
				MeetingDateText = model.MeetingDateText;

			Location = model.Location;
			PrimaryShift = model.PrimaryShift;
			LinkedShift = model.LinkedShift;
			ShiftTeamSize = model.ShiftTeamSize;
			ShiftTeamLeaders = model.ShiftTeamLeaders;
		}

		/// <summary>
		/// Empty; the constructor calls it, but nothing is set up here.
		/// </summary>
		private void Initialize()
		{
		}
	}
}
