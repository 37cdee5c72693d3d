// Stands in for SkiaSharp.Views.Maui's SKPaintSurfaceEventArgs, SKTouchEventArgs and SKTouchAction.
namespace SkiaSharp.Views.Maui;

/// <summary>
/// Unlike the public SKTouchAction, this stub has no Entered, Exited or WheelChanged actions.
/// </summary>
public class SKPaintSurfaceEventArgs : EventArgs
{
    public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
    {
        Surface = surface;
        Info = info;
    }

    public SKSurface Surface { get; }
    public SKImageInfo Info { get; }
}

public enum SKTouchAction
{
    Pressed,
    Moved,
    Released,
    Cancelled
}

public class SKTouchEventArgs : EventArgs
{
    public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location, bool inContact)
    {
        Id = id;
        ActionType = type;
        Location = location;
        InContact = inContact;
    }

    public long Id { get; }
    public SKTouchAction ActionType { get; }
    public SKPoint Location { get; }
    public bool InContact { get; }
    public bool Handled { get; set; }
}
