/*
 * Returns true only for a List<string> holding at least one error message; any other value,
 * including null, an empty list or another collection type, returns false.
 */
using System.Globalization;

namespace DorraNor.Converter;

/// <summary>
/// Validation error visibility converter.
/// </summary>
public class ValidationErrorVisibilityConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        if (value is List<string> errors && errors.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        return null; // Doesn't matter.
    }
}
