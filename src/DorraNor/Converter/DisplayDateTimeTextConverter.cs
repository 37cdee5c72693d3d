/*
 * Reformats date-and-time text: GetDisplayDateTime parses it with Constants.DefaultDateTimeFormat
 * and reformats it by the culture and clock preferences, giving an empty string when parsing
 * fails.
 */
using System.Globalization;
using RennoNia.Models.Extensions;
using DorraNor.Extensions;

namespace DorraNor.Converter;

/// <summary>
/// Display date time text converter.
/// </summary>
class DisplayDateTimeTextConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        string dateString = value.GetValue<string>();
        // Null or empty text returns an empty string without any parsing.
        if (!string.IsNullOrEmpty(dateString))
        {
            return DateExtensions.GetDisplayDateTime(dateString);
        }

        return string.Empty;
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        throw new NotImplementedException();
    }
}
