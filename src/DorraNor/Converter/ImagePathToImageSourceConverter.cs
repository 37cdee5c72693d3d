using System.Globalization;

namespace DorraNor.Converter;

/// <summary>
/// Image path to image source converter.
/// </summary>
class ImagePathToImageSourceConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        // The cast throws if the bound value is not a string.
        return ImageSource.FromFile((string)value!);
    }

    /// <inheritdoc/>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo? culture)
    {
        return null; // No conversion back needed
    }
}
