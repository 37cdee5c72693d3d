/*
 * One file to upload: a name, string parameters and a Stream, which this class does not dispose.
 */
using System.Collections.Generic;
using System.IO;

namespace RennoNia.Models.Core
{
    /// <summary>
    /// File Upload Item
    /// </summary>
    public class FileUploadItem
    {
        public string FileName { get; set; }

        public Dictionary<string, string> Parameters { get; set; }

        public Stream FileStream { get; set; }
    }
}
