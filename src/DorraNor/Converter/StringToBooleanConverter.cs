/*
 * Turns a string into true when it has at least one character and into false when it is null or
 * empty.
 */
using System.Globalization;

namespace DorraNor.Converter;

/// <summary>
/// String to Boolean converter.
/// </summary>
class StringToBooleanConverter : IValueConverter
{ 
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        // A value that is not a string throws an InvalidCastException at the cast.
        return !string.IsNullOrEmpty((string)value!);
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        return !string.IsNullOrEmpty((string)value!);
    }
}
