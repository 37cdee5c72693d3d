namespace RennoNia.Models.Employee.Operations
{
    /// <summary>
    /// Dates and shift types are given as preformatted text for display.
    /// </summary>
    public class EmployeeItemModel
    {
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string Mobile { get; set; }
        public string Suburb { get; set; }
        public string PreviousShiftDate { get; set; }
        public string PreviousShiftType { get; set; }
        public string NextShiftDate { get; set; }
        public string NextShiftType { get; set; }
        public string TicketNames { get; set; }
        public int? FatigueManagementDays { get; set; }

        ///<summary>
        /// Indicates the number of hours employee has worked in a specified date range.
        /// OverworkWarning is only populated when optional setting OverTimeWarningThreshold is set.
        /// </summary>
        public string OverworkWarning { get; set; }
    }
}
