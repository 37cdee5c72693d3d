/*
 * Pairs a job's ticket rows with a list of ticket options.
 */
namespace RennoNia.Models.Job;

public class JobTicketListModel
{
    public List<JobTicketModel>? JobTickets { get; set; }

    public List<PhraseItemModel>? Tickets { get; set; }
}
