/*
 * Sends a checklist id with its full list of sections to save.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Checklist
{
    public class SaveChecklistRequest
    {
        public int ChecklistId { get; set; }

        public List<ChecklistSectionModel> CheckListSections { get; set; }
    }
}
