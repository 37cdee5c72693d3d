/*
 * Groups the work time types: a request that names a work date as text, a validation result that
 * pairs a flag with an error message, and a list of work time items. Each item links a shift
 * docket employee entry and carries its dates and times as preformatted strings, along with its
 * hours, minutes and its own validity flag.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;
using RennoNia.Models.Shift;

namespace RennoNia.Models.Employee
{
	public class EmployeeWorkTimeValidationResult
	{
		public bool ValidWorkTime { get; set; }
		public string ValidationError { get; set; }
	}

	public class EmployeeWorkTimeRequest
	{
		public string WorkDate { get; set; }
	}

	public class EmployeeWorkTimeModel
	{
		public List<EmployeeWorkTimeItem> EmployeeWorkTimeItems { get; set; }
	}

	public class EmployeeWorkTimeItem
	{
		public LinkedItem ShiftDocketEmployee { get; set; }
		public string ShiftDate { get; set; }
		public string ShiftType { get; set; }
		public string Depot { get; set; }
		public string Client { get; set; }
		public string Location { get; set; }
		public string WorkType { get; set; }
		public string StartDateTime { get; set; }
		public string FinishDateTime { get; set; }
		public string BreakStartDateTime { get; set; }
		/// <summary>
		/// As a byte, a break is capped at 255 minutes; null leaves the break unset.
		/// </summary>
		public byte? BreakMinutes { get; set; }
		public double WorkHours { get; set; }
		public double WorkMinutes { get; set; }
		public bool ValidWorkTimes { get; set; }
		public string WorkTimeError { get; set; }
	}
}
