using System.Collections.Generic;

namespace RennoNia.Models.Shift
{
    public class LinkedShiftListRequest
    {
        public int ShiftEmployeeId { get; set; }
    }

    public class LinkedShiftListModel
    {
        public List<LinkedShiftItem> LinkedShifts { get; set; }
    }

    /// <summary>
    /// A shift worked together with the employee's primary shift; dates are text in the default
    /// date format.
    /// </summary>
    public class LinkedShiftItem
    {
        public int ShiftEmployeeId { get; set; }
        public int ShiftId { get; set; }
        public string ShiftDate { get; set; }
        public string Client { get; set; }
        public string MeetAtSiteText { get; set; }
        public string MeetingDateText { get; set; }
        public string Location { get; set; }
        public bool PrimaryShift { get; set; }
        public bool LinkedShift { get; set; }
        public int? ShiftTeamSize { get; set; }
        public string ShiftTeamLeaders { get; set; }
    }
}
