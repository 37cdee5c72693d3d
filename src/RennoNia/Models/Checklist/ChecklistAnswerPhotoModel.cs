/*
 * One checklist photo record: nullable links to checklist, section and answer, plus file name,
 * storage link, size and upload time as a string.
 */
namespace RennoNia.Models.Checklist
{
    public class ChecklistAnswerPhotoModel
    {
        public int? ChecklistPhotoId { get; set; }

        public int? ChecklistId { get; set; }

        public int? ChecklistSectionId { get; set; }

        public int? ChecklistAnswerId { get; set; }

        public string FileName { get; set; }

        public string AzureStorageLink { get; set; }

        public int? FileSize { get; set; }

        public string DateTimeUploaded { get; set; }
    }
}
