/*
 * Groups job rows with the depot, status and client option lists and the depot settings that go
 * with them.
 */
namespace RennoNia.Models.Job;
public class JobListModel
{
    public List<JobItemModel>? Jobs { get; set; }

    public int DefaultDepotId { get; set; }

    public bool CanSwapDepots { get; set; }

    public bool UserDepotBasedClients { get; set; }

    public List<PhraseItemModel>? Depots { get; set; }

    public List<PhraseItemModel>? JobStatuses { get; set; }

    public List<PhraseItemModel>? Clients { get; set; }
}
