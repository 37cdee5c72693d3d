/*
 * One row of job summary text. JobId is the only non-nullable member, so an unset row still has
 * JobId 0, and FirstShiftDate is text.
 */
namespace RennoNia.Models.Job;

public class JobItemModel
{
    public int JobId { get; set; }

    public string? Title { get; set; }

    public string? CompanyName { get; set; }

    public string? JobStatus { get; set; }

    public string? DepotName { get; set; }

    public string? SupervisorName { get; set; }

    public string? LocationDescription { get; set; }

    public string? ProjectName { get; set; }

    public string? CreatedByUserName { get; set; }

    public string? FirstShiftDate { get; set; }

}
