/*
 * Identifies a depot, and optionally a job, for a linked lookup.
 */
namespace RennoNia.Models.Depot
{
    public class DepotLinkedLookupRequest
    {
        public int DepotId { get; set; }
        public int? JobId { get; set; }
    }
}
