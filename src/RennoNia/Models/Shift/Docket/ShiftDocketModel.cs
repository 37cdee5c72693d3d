/*
 * Transfer shapes for shift dockets: a request that names a shift or a docket, the docket model
 * itself, the checklist items still owed by drivers, and the replies to saving a docket and to
 * taking one over. The docket's dates and times are text, while its approval date is a DateTime.
 */
using System;
using System.Collections.Generic;

namespace RennoNia.Models.Shift.Docket
{
    /// <summary>
    /// Names the shift when creating a docket, or the docket when loading one.
    /// </summary>
    public class ShiftDocketRequest
    {
        /// <summary>
        /// Both are nullable, so either one can be left unset depending on whether a docket is
        /// being created or loaded.
        /// </summary>
        public int? ShiftId { get; set; }
        public int? ShiftDocketId { get; set; }
    }

    /// <summary>
    /// A shift docket with its crew times, vehicles, arrow boards and after-care. The same model
    /// is posted back on save; RowVersion lets the server reject a docket changed meanwhile.
    /// </summary>
    public class ShiftDocketModel
    {
        public int ShiftDocketId { get; set; }
        public string ShiftDate { get; set; }
        public string ShiftType { get; set; }
        public string ClosureStartDateTime { get; set; }
        public string ClosureFinishDateTime { get; set; }
        public string MOANumber { get; set; }
        public string CompanyName { get; set; }
        public string JobTitle { get; set; }
        public string Location { get; set; }
        public string SiteForeman { get; set; }
        public string DocketNumber { get; set; }
        public string ContactEmail { get; set; }
        public string SupervisorEmail { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Alongside the flag, the lists name what is missing or pending, so the app can show names
        /// without further calls.
        /// </summary>
        public bool HasIncompleteChecklists { get; set; }
        public List<string> MissingRequiredChecklists { get; set; }
        public List<DriverChecklistItem> MissingRequiredDriverChecklists { get; set; }
        public bool HasPendingApprovalChecklists { get; set; }
        public List<string> PendingApprovalChecklists { get; set; }

        public string ShiftPermitName { get; set; }
        public bool ShiftPermitDeactivationPending { get; set; }
        /// <summary>
        /// These lists supply the choices for the employees' work types and the after-care
        /// equipment.
        /// </summary>
        public List<PhraseItemModel> WorkTypes { get; set; }
        public List<PhraseItemModel> Equipments { get; set; }

        public bool Approved { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? ApprovedDate { get; set; }
        public bool SupervisorNotAvailable { get; set; }
        public byte? Rating { get; set; }
        public string RatingComments { get; set; }
        public bool ShiftDocketRating { get; set; }
        public string ShiftDocketRatingQuestion { get; set; }
        public string ShiftDocketRatingAdditionalText { get; set; }
        /// <summary>
        /// Byte-sized, so ratings range from 0 to 255 and the nullable Rating fits the same range.
        /// </summary>
        public byte ShiftDocketMaxRating { get; set; }

        public bool DocketStartNotEarlierThanSchedule { get; set; }
        public bool ShowAppDocketNumberEntry { get; set; }
        public bool DocketApprovalNameRequired { get; set; }
        public bool DocketSupervisorNotAvailableReasonCode { get; set; }
        public bool DocketSupervisorVerbalApproval { get; set; }
        public bool AppDocketStartDateLocked { get; set; }
        public bool AppShowScheduledStart { get; set; }
        public bool AppAllowWorkTypeEdit { get; set; }
        /// <summary>
        /// Also a byte, which keeps the minute step between 0 and 255.
        /// </summary>
        public byte AppDocketMinuteStep { get; set; }
        public bool BreakStartRequired { get; set; }
        public bool BreakStartCopyDown { get; set; }
        public bool BreakMinsCopyDown { get; set; }

        /// <summary>
        /// Sent back unchanged when saving, so the server can tell whether the docket was changed
        /// in the meantime.
        /// </summary>
        public byte[] RowVersion { get; set; }

        public List<ShiftDocketEmployeeModel> Employees { get; set; }
        public List<ShiftDocketVehicleModel> Vehicles { get; set; }
        public List<ShiftDocketArrowBoardModel> Boards { get; set; }
        public List<ShiftDocketAfterCareModel> AfterCares { get; set; }
    }

    /// <summary>
    /// A checklist the driver must still complete before the docket is approved.
    /// </summary>
    public class DriverChecklistItem
    {
        public int DriverShiftEmployeeId { get; set; }
        public string FormattedDriverChecklistTemplateName { get; set; }
    }

    /// <summary>
    /// Error is set when Saved is false; ConcurrencyError means another user changed the docket.
    /// </summary>
    public class ShiftDocketSaveResponse
    {
        public bool Saved { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Reported separately from Saved and ConcurrencyError, so a caller checks each flag on its
        /// own.
        /// </summary>
        public bool DocketCreatedByChanged { get; set; }
        public bool ConcurrencyError { get; set; }
    }

    /// <summary>
    /// ErrorMessage carries text alongside the TakenOver flag.
    /// </summary>
    public class TakeOverShiftDocketResponse
    {
        public bool TakenOver { get; set; }
        public string ErrorMessage { get; set; }
    }
}
