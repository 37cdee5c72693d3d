using System.Globalization;

namespace DorraNor.Converter;

/// <summary>
/// First validation error value converter.
/// </summary>
public class FirstValidationErrorConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        // Only a List<string> counts as errors; any other collection type is treated as no errors.
        if (value is List<string> errors && errors.Count > 0)
        {
            return errors.First(); // Return the first error message
        }

        // Null lets a bound label show no text when there are no errors.
        return null; // No errors, return null
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        return null; // No conversion back needed
    }
}
