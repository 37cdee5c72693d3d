/*
 * Formats hours and minutes as two-digit text and converts int meters to kilometers and seconds to
 * hours; each nullable overload returns null for null.
 */
namespace RennoNia.Models.Extensions;
public static class IntegerExtensions
{
    public static string? ToHourMinuteText(int? hour, int? minutes)
    {
        // Each part is zero-padded to two digits, so 7 and 5 become "07" and "05"; a null part is
        // passed to Concat as null.
        return StringExtensions.Concat(":", true,
            hour.HasValue ? hour.Value.ToString().PadLeft(2, '0') : null,
            minutes.HasValue ? minutes.Value.ToString().PadLeft(2, '0') : null);
    }

    public static double? MetersToKm(this int? meters)
    {
        if (meters != null)
            return MetersToKm(meters.Value);
        else
            return null;
    }

    public static double MetersToKm(this int meters)
    {
        return Convert.ToDouble(meters) / 1000;
    }

    public static double? SecondsToHours(this int? seconds)
    {
        if (seconds != null)
            return SecondsToHours(seconds.Value);
        else
            return null;
    }

    public static double SecondsToHours(this int seconds)
    {
        return TimeSpan.FromSeconds(seconds).TotalHours;
    }
}
