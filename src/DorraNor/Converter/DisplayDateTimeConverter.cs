/*
 * Formats a bound date with its time; GetDisplayDateTimeFromDate picks the date order from the
 * date-culture preference and a 12-hour or 24-hour clock from the time-format preference.
 */
using System.Globalization;
using RennoNia.Models.Extensions;
using DorraNor.Extensions;

namespace DorraNor.Converter;

/// <summary>
/// Display date time converter.
/// </summary>
class DisplayDateTimeConverter : IValueConverter
{
    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo? culture)
    {
        DateTime? date = value.GetValue<DateTime?>();
        if (date != null)
        {
            return DateExtensions.GetDisplayDateTimeFromDate((DateTime)date);
        }

        return string.Empty;
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        // Throws, so bind this converter one-way only.
        throw new NotImplementedException();
    }
}
