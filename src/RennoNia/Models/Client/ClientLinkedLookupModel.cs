/*
 * Three phrase item lists, for projects, client contacts and job locations, plus a DocketEmail
 * string.
 */
namespace RennoNia.Models.Client
{
    public class ClientLinkedLookupModel
    {
        public List<PhraseItemModel> Projects { get; set; }
        public List<PhraseItemModel> ClientContacts { get; set; }
        public List<PhraseItemModel> JobLocations { get; set; }
        public string DocketEmail { get; set; }
    }
}
