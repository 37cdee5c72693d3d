/*
 * Formats a bound date for display, with the pattern chosen by GetDisplayDateFromDate from the
 * stored date-culture preference.
 */
using System.Globalization;
using RennoNia.Models.Extensions;
using DorraNor.Extensions;

namespace DorraNor.Converter;

/// <summary>
/// Date value converter.
/// </summary>
class DisplayDateConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        DateTime? date = value.GetValue<DateTime?>();
        if (date != null)
        {
            return DateExtensions.GetDisplayDateFromDate((DateTime)date);
        }

        // A missing date gives an empty string so the label shows nothing.
        return string.Empty;
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Throws, so this converter can only back one-way bindings.
        throw new NotImplementedException();
    }
}
