/*
 * Job statuses numbered 1 to 4, so zero names no member.
 */
namespace RennoNia.Models.Enums
{
    public enum JobStatuses
	{
		Confirmed = 1,
		Completed = 2,
		Pending = 3,
		WorkinProgress = 4,
	}
}
