namespace RennoNia.Models.Employee.Operations
{
    /// <summary>
    /// Holds one candidate employee in the lookup results for a shift.
    /// </summary>
    public class EmployeeLookupItem
    {
        public int EmployeeId { get; set; }
        public int? EmployeeDepotId { get; set; }
        public string EmployeeName { get; set; }
        public string PictureFileName { get; set; }
        public string Suburb { get; set; }

        public short? TakeHomeVehicleId { get; set; }
        public string TakeHomeVehicleTypeName { get; set; }

        /// <summary>
        /// TC Level / Preferred Level deprecated. Do not use.
        /// </summary>
        public string TCLevel { get; set; }

        /// <summary>
        /// The date is already formatted as text.
        /// </summary>
        public string JobLastWorkedDate { get; set; }

        public string TopLicense { get; set; }
        public string UnavailabilityReason { get; set; }
        public string DayWiseUnavailabilityReason { get; set; }

        /// <summary>
        /// Coordinates may be null when the employee has no recorded location.
        /// </summary>
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public int? FatigueManagementDays { get; set; }

        public string MobilePhone { get; set; }

        ///<summary>
        /// Indicates the employee can create their own shift dockets
        /// </summary>
        public bool CreateOwnDocket { get; set; }

        /// <summary>
        /// Indicates the employee has first aid ticket
        /// </summary>
        public bool FirstAid { get; set; }

        /// <summary>
        /// Indicates the warning is raised by TC Safe.
        /// </summary>
        public string DriverWarningText { get; set; }

        /// <summary>
        /// Indicates the employee is preferred by the client.
        /// </summary>
        public bool Preferred { get; set; }

        /// <summary>
        /// Indicates any comments regarding preferred employee.
        /// </summary>
        public string PreferredEmployeeComments { get; set; }
    }
}
