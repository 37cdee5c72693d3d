/*
 * Data needed to create a checklist: template id and title, start time as text, and optional
 * shift, depot and creator ids.
 */
namespace RennoNia.Models.Checklist
{
    public class CreateChecklistRequest
    {
        public int? ShiftId { get; set; }
        public byte? DepotId { get; set; }
        public int ChecklistTemplateId { get; set; }
        public string ChecklistTemplateTitle { get; set; }
        public string StartDateTime { get; set; }
        public int? CreatedByEmployeeId { get; set; }
    }
}
