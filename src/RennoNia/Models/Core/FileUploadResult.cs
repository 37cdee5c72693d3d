/*
 * Outcome of one upload: Uploaded flag, file name, URL, size and UploadError text.
 */
namespace RennoNia.Models.Core
{
    /// <summary>
    /// File Upload Result Model
    /// </summary>
    public class FileUploadResult
    {
        public bool Uploaded { get; set; }
        public string FileName { get; set; }
        public string FileUrl { get; set; }
        public long FileSize { get; set; }
        public string UploadError { get; set; }
    }
}
