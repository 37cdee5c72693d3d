/*
 * Shows a time span as a clock time by adding it to today's UTC midnight and formatting the result
 * with the time-format preference.
 */
using System.Globalization;
using RennoNia.Models.Extensions;
using DorraNor.Extensions;

namespace DorraNor.Converter;

/// <summary>
/// TimeSpan value converter.
/// </summary>
class TimeSpanDisplayTimeConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object value, Type targetType, object? parameter, CultureInfo? culture)
    {
        TimeSpan? time = value.GetValue<TimeSpan?>();
        if (time != null)
        {
            // A span of 25 h 30 m lands on the next day, so a time-only pattern shows 01:30 in
            // 24-hour form.
            return DateExtensions.GetDisplayTimeFromDate(DateTime.UtcNow.Date.Add((TimeSpan)time));
        }

        return string.Empty;
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        throw new NotImplementedException();
    }
}
