/*
 * Bundles depot and template phrase lists, checklist items and a count held in
 * EmployeeActiveShifts.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Checklist
{
    public class GeneralChecklistModel
    {
        public List<PhraseItemModel> Depots { get; set; }

        public List<PhraseItemModel> ChecklistTemplates { get; set; }

        public List<ChecklistItemModel> ChecklistItems { get; set; }

        public int EmployeeActiveShifts { get; set; }
    }
}
