/*
 * Carries a depot's lookup lists: its clients as client phrase items and its site allowances as
 * phrase items.
 */
using System.Collections.Generic;
using RennoNia.Models.Client;

namespace RennoNia.Models.Depot
{
    public class DepotLinkedLookupModel
    {
        public List<RennoNia.Models.Client.ClientPhraseItemModel> Clients { get; set; }
        public List<PhraseItemModel> SiteAllowances { get; set; }
    }
}
