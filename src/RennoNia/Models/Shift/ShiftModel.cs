using System;
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift
{
    /// <summary>
    /// The shift header; closure and permit times are text in the default date-time format.
    /// </summary>
    public class ShiftModel
    {
        public LinkedItem Shift { get; set; }
        public int ShiftID { get; set; }
        public byte? DepotID { get; set; }
        public string DepotName { get; set; }
        public string ClientName { get; set; }
        public string JobTitle { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// The map is shown only when both coordinates are set.
        /// </summary>
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string MOANumber { get; set; }
        public string ShiftComments { get; set; }
        public DateTime? ShiftDate { get; set; }
        public string ShiftType { get; set; }
        public string ClosureStartDateTime { get; set; }
        public string ClosureFinishDateTime { get; set; }
        public string SiteContactName { get; set; }
        public string SiteContactMobile { get; set; }
        public string PermitActivatedDateTime { get; set; }
        public string PermitDeactivatedDateTime { get; set; }
    }

    public class ShiftVehicleModel
    {
        public string Type { get; set; }
        public string Rego { get; set; }
        public bool RoofMountedArrowBoard { get; set; }
        /// <summary>
        /// Null while no driver is assigned.
        /// </summary>
        public LinkedItem DriverEmployee { get; set; }
        public bool DriverEmployeeConfirmed { get; set; }
        public bool DriverEmployeeNoShow { get; set; }
    }

    public class ShiftArrowBoardModel
    {
        public int ShiftArrowBoardId { get; set; }
        public string ArrowBoard { get; set; }
    }
}
