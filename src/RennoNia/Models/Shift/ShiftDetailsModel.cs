using System;
using System.Collections.Generic;
using RennoNia.Models.Checklist;

namespace RennoNia.Models.Shift
{
    public class ShiftDetailsRequest
    {
        public int ShiftId { get; set; }
        public int ShiftEmployeeId { get; set; }
        public string DefaultDepotDate { get; set; }
        /// <summary>
        /// When set, documents are left out and fetched with ShiftDocuments.
        /// </summary>
        public bool LoadShiftDocumentsOnDemand { get; set; }
    }

    /// <summary>
    /// A shift with its crew, equipment, checklists and the flags that decide what the employee may
    /// do with its docket and permit.
    /// </summary>
    public class ShiftDetailsModel
    {
        public ShiftModel ShiftModel { get; set; }

        /// <summary>
        /// Null while the shift has no docket.
        /// </summary>
        public int? ShiftDocketId { get; set; }
        public bool HasApprovedDocket { get; set; }
        public bool PreventDocketBeforeShiftStart { get; set; }
        public bool RestrictDocketEditToCreatedBy { get; set; }
        public bool IsPermitActivationMandatory { get; set; }
        public bool AppShowPermitActivationIfOptional { get; set; }
        public bool LinkedShift { get; set; }
        public bool ShiftWithTeamDocketEmployees { get; set; }
        public bool DocketPerEmployee { get; set; }
        public bool CanCreateDocket { get; set; }
        public bool CreateOwnDocket { get; set; }
        public DateTime? SiteStartDateTime { get; set; }
        public bool EnableShiftPermit { get; set; }
        public string ShiftPermitName { get; set; }
        public bool ShowSiteContactDetails { get; set; }
        public bool SupervisorShiftEmployee { get; set; }
        public bool TeamLeaderShiftEmployee { get; set; }
        public bool DocketCreatedByMe { get; set; }
        public string DocketCreatedByEmployeeName { get; set; }
        public bool DocketCreatedByLinkedSupervisor { get; set; }

        public List<ChecklistTemplateItem> ChecklistTemplateItems { get; set; }
        public List<ShiftEmployeeModel> ShiftEmployees { get; set; }
        public List<ShiftVehicleModel> ShiftVehicles { get; set; }
        public List<ShiftArrowBoardModel> ShiftArrowBoards { get; set; }
        public List<ChecklistItemModel> CheckListItems { get; set; }
    }
}
