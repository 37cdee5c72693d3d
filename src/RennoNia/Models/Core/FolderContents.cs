/*
 * A folder listing held as a list of DocumentItems.
 */
namespace RennoNia.Models.Core
{
    public class FolderContents
    {
        public List<DocumentItem> Documents { get; set; }
    }
}
