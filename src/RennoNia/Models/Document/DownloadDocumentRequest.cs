/*
 * Describes a document to download: its linked record, a folder path, a document name and a URL.
 */
using RennoNia.Models.Core;

namespace RennoNia.Models.Document
{
    public class DownloadDocumentRequest
    {
        public LinkedItem DocumentRecord { get; set; }

        public string FolderPath { get; set; }

        public string DocumentName { get; set; }

        public string DocumentUrl { get; set; }
    }
}
