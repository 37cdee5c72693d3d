// Stands in for Android.Media.ExifInterface (Mono.Android): the orientation tag is read through SkiaSharp.
using SkiaSharp;

namespace Android.Media;

public class ExifInterface
{
    public const string TagOrientation = "Orientation";

    readonly string? orientation;

    public ExifInterface(string filename)
    {
        if (!File.Exists(filename))
        {
            throw new FileNotFoundException(filename);
        }
        using var codec = SKCodec.Create(filename);
        // SkiaSharp's origin values are the EXIF orientation values 1 to 8; only JPEG carries the tag here.
        orientation = codec?.EncodedFormat == SKEncodedImageFormat.Jpeg ? ((int)codec.EncodedOrigin).ToString() : null;
    }

    // Only the orientation tag is read; other tags answer null, as absent tags do on Android.
    public string? GetAttribute(string tag) => tag == TagOrientation ? orientation : null;
}
