/*
 * Double-booking kinds numbered 1 to 3, so zero names no member.
 */
namespace RennoNia.Models.Enums
{
    public enum DoubleBookedEntityTypes
	{
		ShiftEmployee = 1,
		ShiftVehicle = 2,
		ShiftArrowBoard = 3,
	}
}
