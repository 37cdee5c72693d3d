/*
 * Shows only the time of a bound date, using the twelve-hour format when the time-format
 * preference is "12H" and the default time format for any other value.
 */
using System.Globalization;
using RennoNia.Models.Extensions;
using DorraNor.Extensions;

namespace DorraNor.Converter;

/// <summary>
/// Time value converter.
/// </summary>
class DisplayTimeConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object value, Type targetType, object? parameter, CultureInfo? culture)
    {
        DateTime? date = value.GetValue<DateTime?>();
        if (date != null)
        {
            return DateExtensions.GetDisplayTimeFromDate((DateTime)date);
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
