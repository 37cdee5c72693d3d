namespace RennoNia.Models.Employee.Operations
{
    /// <summary>
    /// Each Override flag relaxes a filter when looking up staff for ShiftId.
    /// </summary>
    public class EmployeeLookupRequest
    {
        public int ShiftId { get; set; }
        public bool OverrideAvailable { get; set; }
        public bool OverrideDepot { get; set; }
        public bool OverrideInduction { get; set; }

        /// <summary>
        /// Adding this variable so that we can query employees with only first aid tickets
        /// </summary>
        public bool FirstAid { get; set; }
        public string EmployeeName { get; set; }

        /// <summary>
        /// TC Level / Preferred Level deprecated. Do not use.
        /// </summary>
        public string TCLevel { get; set; }
        /// <summary>
        /// OnlyData and PageNumber control the paging of the results.
        /// </summary>
        public int PageNumber { get; set; }
        public bool OnlyData { get; set; }
    }
}
