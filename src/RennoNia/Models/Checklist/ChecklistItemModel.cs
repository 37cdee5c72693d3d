/*
 * Summary row for one checklist: a LinkedItem plus a separate nullable ChecklistId, template data,
 * start and finish times and remarks as strings, report file name and URL, creator details, and
 * the HasTCEditableSections, CreatedByMe, ApprovalRequired and Approved flags.
 */
using RennoNia.Models.Core;

namespace RennoNia.Models.Checklist
{
    public class ChecklistItemModel
    {
        public LinkedItem Checklist { get; set; }

        public int? ChecklistId { get; set; }

        public int ChecklistTemplateId { get; set; }

        public string ChecklistTemplateTitle { get; set; }

        public int? ShiftId { get; set; }

        public string StartDateTime { get; set; }

        public string FinishDateTime { get; set; }

        public string Remarks { get; set; }

        public string ChecklistReportFileName { get; set; }
        
        public string ChecklistReportURL { get; set; }

        public bool HasTCEditableSections { get; set; }
        
        public int? CreatedByEmployeeId { get; set; }

        public string CreatedByEmployeeName { get; set; }

        public bool CreatedByMe { get; set; }

        public bool ApprovalRequired { get; set; }

        public bool Approved { get; set; }
    }
}
