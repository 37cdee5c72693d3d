using System.Globalization;

namespace DorraNor.Converter;

/// <summary>
/// Byte array to image source converter. Converts a byte array to an ImageSource.
/// </summary>
class ByteArrayToImageSourceConverter : IValueConverter
{
    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Non-null values must be byte arrays; any other type makes the cast throw.
        if (value != null)
        {
            // Cast as byte array
            byte[] content = (byte[])value;

            // Create an image source from the bytes.
            return ImageSource.FromStream(() => new MemoryStream(content));
        }

        // Null input gives a null source, so the image shows nothing.
        return null;
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null; // No conversion back needed
    }
}
