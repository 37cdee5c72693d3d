/*
 * Names the checklist section to delete by its id.
 */
namespace RennoNia.Models.Checklist
{
    public class DeleteChecklistSectionRequest
    {
        public int ChecklistSectionId { get; set; }
    }
}
