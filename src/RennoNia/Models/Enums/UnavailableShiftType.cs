/*
 * DayAndNightShift, which is 3, equals DayShift | NightShift, though the enum has no Flags
 * attribute.
 */
namespace RennoNia.Models.Enums
{
    public enum UnavailableShiftType
	{
		DayShift = 1,
		NightShift = 2,
		DayAndNightShift = 3,
	}
}
