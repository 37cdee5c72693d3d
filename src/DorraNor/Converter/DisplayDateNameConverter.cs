/*
 * Formats a bound date as a long date with the month spelled out, month first for the en-US date
 * culture and day first for every other culture.
 */
using System.Globalization;
using RennoNia.Models.Extensions;
using DorraNor.Extensions;

namespace DorraNor.Converter;

/// <summary>
/// Display date name converter.
/// </summary>
class DisplayDateNameConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        DateTime? date = value.GetValue<DateTime?>();
        if (date != null)
        {
            return DateExtensions.GetDisplayDateNameFromDate((DateTime)date);
        }

        // A missing date gives an empty string rather than null.
        return string.Empty;
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
