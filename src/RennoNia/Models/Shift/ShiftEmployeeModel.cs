namespace RennoNia.Models.Shift
{
    /// <summary>
    /// RequestedDate is text in Constants.InternationalDateFormat.
    /// </summary>
    public class ShiftEmployeeRequest
    {
        public string RequestedDate { get; set; }
        public bool IncludeFutureShifts { get; set; }
        public bool ExcludeLinkedShifts { get; set; }
    }

    /// <summary>
    /// One employee on one shift: the employee's own shift list and a shift's crew both use it.
    /// Dates and times are text.
    /// </summary>
    public class ShiftEmployeeModel
    {
        public int ShiftEmployeeID { get; set; }
        public int ShiftId { get; set; }
        public string ShiftDate { get; set; }
        public string ShiftType { get; set; }
        public string Client { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// How many other shifts of the same job the employee works.
        /// </summary>
        public int LinkedShiftCount { get; set; }

        public string EmployeeName { get; set; }
        public string PhoneNumber { get; set; }
        public bool HidePhoneNumber { get; set; }
        public string License { get; set; }
        public bool Supervisor { get; set; }
        public bool TeamLeader { get; set; }

        /// <summary>
        /// An employee who meets at the site has no depot start.
        /// </summary>
        public bool MeetAtSite { get; set; }
        public string MeetAtSiteText { get; set; }
        public string MeetingDateText { get; set; }
        public string SiteStartDate { get; set; }
        public string StartSiteTimeText { get; set; }
        public string DepotStartDate { get; set; }
        public string StartDepotTimeText { get; set; }
        public string SMSComments { get; set; }
        public string WorkType { get; set; }
        public string PersonalProtectionEquipments { get; set; }

        public bool Confirmed { get; set; }
        public bool Declined { get; set; }
        public bool Cancelled { get; set; }
        /// <summary>
        /// Set once the employee has seen a cancellation or change.
        /// </summary>
        public bool Acknowledged { get; set; }
        public string CancelledDateTime { get; set; }
        public string CancelledText { get; set; }
    }

    public class ShiftEmployeeConfirmationRequest
    {
        public int ShiftEmployeeId { get; set; }
    }
}
