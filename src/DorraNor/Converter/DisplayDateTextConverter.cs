/*
 * Reformats a date held as text: GetDisplayDate parses the string and formats it with the
 * date-culture pattern, returning an empty string when parsing fails.
 */
using System.Globalization;
using RennoNia.Models.Extensions;
using DorraNor.Extensions;

namespace DorraNor.Converter;

/// <summary>
/// Display date text converter.
/// </summary>
class DisplayDateTextConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object parameter, CultureInfo? culture)
    {
        string dateString = value.GetValue<string>();
        // Null or empty text skips parsing and shows nothing.
        if(!string.IsNullOrEmpty(dateString))
        {
            return DateExtensions.GetDisplayDate(dateString);
        }

        return string.Empty;
    }

    /// <inheritdoc/>
    public object ConvertBack(object? value, Type targetType, object parameter, CultureInfo? culture)
    {
        throw new NotImplementedException();
    }
}
