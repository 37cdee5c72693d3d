/*
 * Identifies a checklist photo to delete by checklist, optional photo id and file name.
 */
namespace RennoNia.Models.Checklist
{
    public class DeleteChecklistPhotoRequest
    {
        public int CheckListId { get; set; }
        public int? ChecklistPhotoId { get; set; }
        public string FileName { get; set; }
    }
}
