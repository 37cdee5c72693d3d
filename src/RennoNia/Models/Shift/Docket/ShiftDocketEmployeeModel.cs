using System;

namespace RennoNia.Models.Shift.Docket
{
    /// <summary>
    /// One employee's times on a docket. Times are text in the default date-time format, as
    /// wall-clock times in TimeZone; the Default dates stand in for a missing date.
    /// </summary>
    public class ShiftDocketEmployeeModel
    {
        public int ShiftDocketEmployeeId { get; set; }
        public int ShiftEmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public bool Hire { get; set; }
        public bool CanEditHireEmployeeName { get; set; }
        public bool NoShow { get; set; }
        public int? WorkTypeId { get; set; }
        public int? BreakMinutes { get; set; }
        public string StartDateTime { get; set; }
        public string FinishDateTime { get; set; }
        public string BreakStartDateTime { get; set; }
        public int? StartOffset { get; set; }
        public int? FinishOffset { get; set; }
        public int? BreakStartOffset { get; set; }
        public string DefaultStartDate { get; set; }
        public string DefaultFinishDate { get; set; }
        public string DefaultBreakStartDate { get; set; }
        public DateTime? ScheduleStartDateTime { get; set; }
        public string TimeZone { get; set; }
        public byte[] RowVersion { get; set; }
    }

    public class ShiftDocketVehicleModel
    {
        public int ShiftDocketVehicleId { get; set; }
        public string Type { get; set; }
        public string Rego { get; set; }
        public string Driver { get; set; }
        public bool RoofMountedArrowBoard { get; set; }
        /// <summary>
        /// Null until answered for a vehicle with a roof-mounted arrow board.
        /// </summary>
        public bool? RoofMountedArrowBoardUsed { get; set; }
        public byte[] RowVersion { get; set; }
    }

    public class ShiftDocketArrowBoardModel
    {
        public int ShiftDocketArrowBoardId { get; set; }
        public string Type { get; set; }
        public string Rego { get; set; }
    }

    /// <summary>
    /// Equipment left on site after the shift; a null id is a new row, Deleted removes a saved one.
    /// </summary>
    public class ShiftDocketAfterCareModel
    {
        public int? ShiftDocketAfterCareId { get; set; }
        public int? ShiftDocketArrowBoardId { get; set; }
        public int? ShiftDocketVehicleId { get; set; }
        public string ShiftDocketVehicleRego { get; set; }
        public string Equipment { get; set; }
        public short? EquipmentId { get; set; }
        public string PickupDate { get; set; }
        public short? Quantity { get; set; }
        public bool Replacement { get; set; }
        public bool EnableQuantity { get; set; }
        public bool Deleted { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
