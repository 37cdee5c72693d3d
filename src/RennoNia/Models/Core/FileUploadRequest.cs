/*
 * Groups several FileUploadItems with a request-level parameter dictionary.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Core
{
    public class FileUploadRequest
    {
        public List<FileUploadItem> FileUploadItems { get; set; }

        public Dictionary<string, string> Parameters { get; set; }
    }
}
