/*
 * A document or folder entry: LinkedItem, name, URL, size as a long, upload time as text and an
 * IsFolder flag.
 */
namespace RennoNia.Models.Core
{
    public class DocumentItem
    {
        public  LinkedItem Document { get; set; }
        public  string Name { get; set; }
        public  string DocumentUrl { get; set; }
        public  long FileSize { get; set; }
        public  string UploadedDateTime { get; set; }

        public bool IsFolder { get; set; }
    }
}
