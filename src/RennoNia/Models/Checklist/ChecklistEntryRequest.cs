/*
 * Request body naming one checklist by its id.
 */
namespace RennoNia.Models.Checklist
{
    public class ChecklistEntryRequest
    {
        public int ChecklistId { get; set; }
    }
}
