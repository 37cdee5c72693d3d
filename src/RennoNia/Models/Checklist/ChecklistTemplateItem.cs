/*
 * A checklist template as a LinkedItem with a formatted title and two flags for when it is
 * required.
 */
using RennoNia.Models.Core;

namespace RennoNia.Models.Checklist
{
    public class ChecklistTemplateItem
    {
        public LinkedItem ChecklistTemplate { get; set; }

        public string FormattedChecklistTemplateTitle { get; set; }

        public bool RequiredWithDocket { get; set; }

        public bool RequiredForDriver { get; set; }
    }
}
