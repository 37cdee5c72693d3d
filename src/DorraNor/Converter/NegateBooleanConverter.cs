using System.Globalization;

namespace DorraNor.Converter;

/// <summary>
/// Boolean negation converter; both directions negate.
/// </summary>
class NegateBooleanConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        return !(value is bool b && b);
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        return !(value is bool b && b);
    }
}
