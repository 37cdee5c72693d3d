/*
 * Shift roles numbered 1 to 3. Their names match the ShiftRoleTypes strings.
 */
namespace RennoNia.Models.Enums
{
    public enum ShiftRole
	{
		Supervisor = 1,
		TeamLeader = 2,
		Controller = 3,
	}
}
