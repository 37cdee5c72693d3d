/*
 * Leave states. Requested is 0, so default(LeaveStatus) selects it.
 */
namespace RennoNia.Models.Enums
{
    public enum LeaveStatus
	{
		Requested = 0,
		Approved = 1,
		Declined = 2,
	}
}
