using System.IO;

namespace RennoNia.Models.Core
{
    /// <summary>
    /// File Delete Result Model
    /// </summary>
    public class FileDeleteResult
    {
        /// <summary>
        /// DeleteError is only meaningful when Deleted is false.
        /// </summary>
        public bool Deleted { get; set; }
        public string DeleteError { get; set; }
    }
}
