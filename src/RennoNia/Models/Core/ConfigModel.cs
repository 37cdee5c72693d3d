/*
 * Holds settings that switch app features and rules on or off: mandatory fields, what is shown on
 * shift and docket screens, approval and rating options, fatigue and overwork limits, and text for
 * headings and messages. Almost all are plain bools and numbers, so an unset setting reads as
 * false or 0; apart from the strings, only four fields are nullable.
 */
namespace RennoNia.Models.Core
{
    public class ConfigModel
    {
        /// <summary>
        /// Nullable, so having no default depot is distinct from depot 0.
        /// </summary>
        public byte? DefaultDepotId { get; set; }
        public bool PreventDocketBeforeShiftStart { get; set; }
        public bool BreakStartRequired { get; set; }
        public bool BreakStartCopyDown { get; set; }
        public bool BreakMinsCopyDown { get; set; }
        public bool AppEditHireEmployeeName { get; set; }
        public bool EmployeeLastNameFirstName { get; set; }
        public bool ShowTCsOnHomePage { get; set; }
        public bool ShowCrewCode { get; set; }
        public bool ShowWorkType { get; set; }
        public bool MandatorySiteContact { get; set; }
        public bool MandatoryClientContact { get; set; }
        public bool MandatoryJobOrShiftPO { get; set; }
        public bool MandatoryPO { get; set; }
        public bool MandatoryShiftFinishTime { get; set; }
        public bool ShowOldAfterCareOnShift { get; set; }
        /// <summary>
        /// A short, so it holds at most 32767 minutes.
        /// </summary>
        public short ShiftCancelNoticeMinsPay { get; set; }
        public int? FirstAidTicketId { get; set; }
        public bool PPEModuleEnabled { get; set; }
        public bool SendJobPackToAll { get; set; }
        public string RoofMountedArrowBoardText { get; set; }
        public string CreateSMSStoredProcedure { get; set; }
        public string CreateClientSMSStoredProcedure { get; set; }
        public bool UnConfirmOnUpdate { get; set; }
        /// <summary>
        /// A byte caps this at 255 days.
        /// </summary>
        public byte FatigueManagementDays { get; set; }
        public bool ShowClientDepot { get; set; }
        public bool DocketEmailToJobContact { get; set; }
        public bool MandatoryTMPCreatedBy { get; set; }
        public bool ShowPlansAndPermits { get; set; }
        public bool ShowTravel { get; set; }
        public string ShiftListSort { get; set; }
        public string PermitName { get; set; }
        public bool ShowRemoveOnCancelMessages { get; set; }
        /// <summary>
        /// Also a byte, so at most 255 days.
        /// </summary>
        public byte NonShiftChecklistVisibleDays { get; set; }
        public short? DeclineUnavailableReasonId { get; set; }
        public bool DocketStartNotEarlierThanSchedule { get; set; }
        public bool ShowAppDocketNumberEntry { get; set; }
        public bool ShowAppLeaveRequest { get; set; }
        public bool ShiftDocketRating { get; set; }
        public string ShiftDocketRatingQuestion { get; set; }
        public string ShiftDocketRatingAdditionalText { get; set; }
        /// <summary>
        /// Null and 0 are different values here; as a byte, a set value is at most 255.
        /// </summary>
        public byte? ShiftDocketMaxRating { get; set; }
        public bool DocketApprovalNameRequired { get; set; }
        public bool DocketSupervisorNotAvailableReasonCode { get; set; }
        public bool DocketSupervisorVerbalApproval { get; set; }
        public bool AllowChecklistCameraRoll { get; set; }
        public bool AppDriverAlwaysShow { get; set; }
        public bool AppDriverAlwaysShowToTL { get; set; }
        /// <summary>
        /// Minutes as a short, up to 32767.
        /// </summary>
        public short AppDriverShowMins { get; set; }
        public string AppFutureShiftsHeading { get; set; }
        public string AppFutureShiftsDetails { get; set; }
        public bool AppDocketStartDateLocked { get; set; }
        public bool AppShowScheduledStart { get; set; }
        public bool AllowConfirmedShiftEmployeeDelete { get; set; }
        public bool ShowCreateOwnDocket { get; set; }
        public bool ShowRoofMountedArrowBoardUsed { get; set; }
        public bool ShowCreateTeamDocket { get; set; }
        /// <summary>
        /// Years as a byte, 0 to 255.
        /// </summary>
        public byte DriverAgeWarningYear { get; set; }
        public short LicenceAutomaticTicketID { get; set; }
        public bool ShowSiteContactDetails { get; set; }
        public bool RestrictDocketEditToCreatedBy { get;set; }
        public bool OverWorkWarning { get; set; }
        /// <summary>
        /// Paired with the OverWorkWarning flag above; stored as a short, so at most 32767 hours.
        /// </summary>
        public short OverWorkWarningHoursPerWeek { get; set; }
        public bool DefaultHireRoofMountedArrowBoard { get; set; }
        public bool AppAllowWorkTypeEdit { get; set; }
        /// <summary>
        /// A byte, so the minute step lies between 0 and 255; code dividing by it must handle 0.
        /// </summary>
        public byte AppDocketMinuteStep { get; set; }
        public bool AppAlwaysShowShiftEmployeePhoneNumber { get; set; }
        public bool AppDocumentWallet { get; set; }
        public bool AppPastShifts { get; set; }
        public bool AppWorkTimeHistory { get; set; }
    }
}
