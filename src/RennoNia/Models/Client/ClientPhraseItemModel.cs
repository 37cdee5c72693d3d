/*
 * A PhraseItemModel with an added CreditHold flag.
 */
namespace RennoNia.Models.Client
{
    public class ClientPhraseItemModel : PhraseItemModel
    {
        public bool CreditHold { get; set; }
    }
}
