// Stands in for Android.Graphics (Bitmap, BitmapFactory, Matrix) of Mono.Android; the pixel work is
// handed on to SkiaSharp.
using SkiaSharp;

namespace Android.Graphics;

public sealed class Matrix : IDisposable
{
    internal SKMatrix Value { get; private set; } = SKMatrix.Identity;

    public bool PreRotate(float degrees)
    {
        Value = Value.PreConcat(SKMatrix.CreateRotationDegrees(degrees));
        return true;
    }

    public void Dispose()
    {
    }
}

public static class BitmapFactory
{
    // Null when the file cannot be decoded, as on Android.
    public static Bitmap? DecodeFile(string pathName) => SKBitmap.Decode(pathName) is { } bitmap ? new Bitmap(bitmap) : null;
}

public sealed class Bitmap : IDisposable
{
    readonly SKBitmap pixels;

    internal Bitmap(SKBitmap pixels) => this.pixels = pixels;

    public enum CompressFormat
    {
        Jpeg
    }

    public int Width => pixels.Width;
    public int Height => pixels.Height;

    public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
    {
        if (dstWidth <= 0 || dstHeight <= 0)
        {
            throw new ArgumentException("width and height must be > 0");
        }
        var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
        return new Bitmap(src.pixels.Resize(new SKImageInfo(dstWidth, dstHeight), sampling));
    }

    /// <summary>
    /// The (x, y, width, height) part of source transformed by m, in a bitmap just large enough for the result.
    /// </summary>
    public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
    {
        var bounds = m.Value.MapRect(new SKRect(0, 0, width, height));
        var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
        using var canvas = new SKCanvas(result);
        canvas.Clear(SKColors.Transparent);
        canvas.Translate(-bounds.Left, -bounds.Top);
        canvas.Concat(m.Value);
        using var image = SKImage.FromBitmap(source.pixels);
        var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
        canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), sampling);
        return new Bitmap(result);
    }

    // JPEG is the only format the app asks for.
    public bool Compress(CompressFormat format, int quality, Stream stream) => pixels.Encode(stream, SKEncodedImageFormat.Jpeg, quality);

    public void Recycle() => pixels.Dispose();

    public void Dispose() => pixels.Dispose();
}
