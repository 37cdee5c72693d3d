/*
 * Day is 1 and Night is 2, matching UnavailableShiftType's DayShift and NightShift.
 */
namespace RennoNia.Models.Enums
{
    public enum ShiftType
	{
		Day = 1,
		Night = 2,
	}
}
