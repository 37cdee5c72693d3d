using RennoNia.Models.Core;

namespace RennoNia.Models.Shift
{
    public class ShiftDocumentsRequest
    {
        public LinkedItem Shift { get; set; }
    }

    /// <summary>
    /// Document is the record a download asks for; DocumentUrl tells the documents apart.
    /// </summary>
    public class ShiftDocumentItemModel
    {
        public LinkedItem Document { get; set; }
        public string DocumentUrl { get; set; }
        public string FileName { get; set; }
    }

    public class JobDocumentModel
    {
        public string FileName { get; set; }
        public string DocumentUrl { get; set; }
    }
}
