/*
 * Reformats time text: GetDisplayTime parses it with Constants.DefaultTimeFormat and reformats it
 * for the 12H or 24H preference.
 */
using System.Globalization;
using RennoNia.Models.Extensions;
using DorraNor.Extensions;

namespace DorraNor.Converter;

/// <summary>
/// Display date string time converter.
/// </summary>
class DisplayTimeTextConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        string timeString = value.GetValue<string>();
        if(!string.IsNullOrEmpty(timeString))
        {
            // Unlike the date text converters, text that fails to parse comes back unchanged
            // instead of as an empty string.
            return DateExtensions.GetDisplayTime(timeString);
        }

        return string.Empty;
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        throw new NotImplementedException();
    }
}
