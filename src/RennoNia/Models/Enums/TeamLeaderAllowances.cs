/*
 * TeamLeader is 1 and Supervisor is 2, the reverse of ShiftRole's numbers.
 */
namespace RennoNia.Models.Enums
{
    public enum TeamLeaderAllowances
	{
		TeamLeader = 1,
		Supervisor = 2,
	}
}
