// Stands in for SkiaSharp.Views.Maui.Controls.SKCanvasView: draws through real SkiaSharp on an off-screen surface
// and takes touches from the device host.
namespace SkiaSharp.Views.Maui.Controls;

public class SKCanvasView : View
{
    public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

    public event EventHandler<SKPaintSurfaceEventArgs>? PaintSurface;
    public event EventHandler<SKTouchEventArgs>? Touch;

    public bool EnableTouchEvents
    {
        get => (bool)GetValue(EnableTouchEventsProperty);
        set => SetValue(EnableTouchEventsProperty, value);
    }

    /// <summary>
    /// Paints a surface of the view's size, or 300x300 while it has not been laid out.
    /// </summary>
    public void InvalidateSurface()
    {
        var info = Width > 0 && Height > 0 ? new SKImageInfo((int)Width, (int)Height) : new SKImageInfo(300, 300);
        using var surface = SKSurface.Create(info);
        PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
    }

    /// <summary>
    /// The device host delivers a touch here; like the platform view, it is passed on only when touch events
    /// are enabled.
    /// </summary>
    public void SendTouch(SKTouchEventArgs e)
    {
        if (EnableTouchEvents)
        {
            Touch?.Invoke(this, e);
        }
    }
}
