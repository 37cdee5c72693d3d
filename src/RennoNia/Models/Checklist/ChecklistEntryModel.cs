/*
 * A checklist as loaded for entry: its id, optional shift, template id and title, start time as
 * text, creator, the list of sections and a field for a submit error message.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Checklist
{
    public class ChecklistEntryModel
    {
        public int ChecklistId { get; set; }

        public int? ShiftId { get; set; }

        public int ChecklistTemplateId { get; set; }

        public string ChecklistTemplateTitle { get; set; }

        public string StartDateTime { get; set; }

        public int? CreatedByEmployeeID { get; set; }

        public string CreatedByEmployeeName { get; set; }
        public List<ChecklistSectionModel> CheckListSections { get; set; }
        public string ChecklistSubmitErrorMessage { get; set; }
    }
}
