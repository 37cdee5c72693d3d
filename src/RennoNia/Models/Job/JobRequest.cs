/*
 * Names one job and one depot by optional ids, plus an OnlyData switch.
 */
namespace RennoNia.Models.Job;

public class JobRequest
{
    public int? JobId { get; set; }
    public int? DepotId { get; set; }
    public bool OnlyData { get; set; }
}
