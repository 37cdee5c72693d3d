using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift
{
    public class PastShiftListRequest
    {
        public string ShiftDate { get; set; }
    }

    public class PastShiftListModel
    {
        public List<PastShiftItem> PastShifts { get; set; }
    }

    /// <summary>
    /// One past shift of the employee; Editable says whether its details may still be changed.
    /// </summary>
    public class PastShiftItem
    {
        public LinkedItem Shift { get; set; }
        public LinkedItem ShiftEmployee { get; set; }
        public bool Editable { get; set; }
        public string ShiftDate { get; set; }
        public string Client { get; set; }
        public string MeetAtSiteText { get; set; }
        /// <summary>
        /// The start date, shown only when it is not the shift date.
        /// </summary>
        public string MismatchingShiftStartDate { get; set; }
        public string Location { get; set; }
        public bool Confirmed { get; set; }
        public bool Declined { get; set; }
        public bool Cancelled { get; set; }
        public string CancelledDateTime { get; set; }
        public string CancelledText { get; set; }
    }
}
