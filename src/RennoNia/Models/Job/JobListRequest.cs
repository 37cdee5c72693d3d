/*
 * Filter and paging values for a job list. The nullable filters may be left null, while the
 * booleans default to false and PageNumber to 0.
 */
namespace RennoNia.Models.Job;

public class JobListRequest
{
    public int? DepotId { get; set; }

    public byte? JobStatusId { get; set; }

    public int? ClientId { get; set; }

    public int? JobId { get; set; }

    public string? Title { get; set; }

    public string? Project { get; set; }

    public string? Location { get; set; }

    public bool ShowCompleted { get; set; }

    public bool JobsInUserDepot { get; set; }

    public int PageNumber { get; set; }
        
    public bool OnlyData { get; set; }
}
