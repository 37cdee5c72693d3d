// Stands in for CommunityToolkit.Maui.Core.Views.DrawingViewService: renders drawing lines to a PNG through SkiaSharp.
using SkiaSharp;

namespace CommunityToolkit.Maui.Core.Views;

public static class DrawingViewService
{
    /// <summary>
    /// Draws the lines, cropped to their bounds, scaled to fit DesiredSize with the aspect kept, on the
    /// background (transparent when none); an empty list gives an empty stream.
    /// </summary>
    public static ValueTask<Stream> GetImageStream(ImageLineOptions options, CancellationToken token = default)
    {
        token.ThrowIfCancellationRequested();
        var points = options.Lines.SelectMany(line => line.Points).ToList();
        if (points.Count == 0)
        {
            return ValueTask.FromResult(Stream.Null);
        }

        var margin = options.Lines.Max(line => line.LineWidth);
        var left = points.Min(p => p.X) - margin;
        var top = points.Min(p => p.Y) - margin;
        var width = points.Max(p => p.X) + margin - left;
        var height = points.Max(p => p.Y) + margin - top;
        var scale = (float)Math.Min(options.DesiredSize.Width / width, options.DesiredSize.Height / height);

        using var surface = SKSurface.Create(new SKImageInfo(Math.Max(1, (int)(width * scale)), Math.Max(1, (int)(height * scale))));
        var canvas = surface.Canvas;
        canvas.Clear(options.Background is SolidPaint solid ? ToSKColor(solid.Color) : SKColors.Transparent);
        canvas.Scale(scale);
        canvas.Translate(-left, -top);

        foreach (var line in options.Lines.Where(line => line.Points.Count > 0))
        {
            using var paint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = line.LineWidth,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                Color = ToSKColor(line.LineColor)
            };
            var skPoints = line.Points.Select(point => new SKPoint(point.X, point.Y)).ToArray();
            // A single point is drawn as a dot.
            if (skPoints.Length == 1)
            {
                canvas.DrawPoint(skPoints[0], paint);
            }
            else
            {
                canvas.DrawPoints(SKPointMode.Polygon, skPoints, paint);
            }
        }

        using var image = surface.Snapshot();
        using var data = image.Encode(SKEncodedImageFormat.Png, 100);
        return ValueTask.FromResult<Stream>(new MemoryStream(data.ToArray()));
    }

    static SKColor ToSKColor(Color color) => new((byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255), (byte)(color.Alpha * 255));
}
