/*
 * One ticket on a job. JobTicketItem is a LinkedItem, so HasValue and ToQueryString from
 * LinkedItemExtensions apply to it.
 */
using RennoNia.Models.Core;

namespace RennoNia.Models.Job;

public class JobTicketModel
{
    public LinkedItem? JobTicketItem { get; set; }

    public int? JobTicketId { get; set; }

    public int? JobId { get; set; }

    public short? TicketId { get; set; }

    public string? TicketName { get; set; }

    public string? CreatedByUser { get; set; }

    public string? CreatedDate { get; set; }

    public bool Active { get; set; }
}
