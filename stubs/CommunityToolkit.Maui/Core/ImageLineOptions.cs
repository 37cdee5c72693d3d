// Stands in for CommunityToolkit.Maui.Core.ImageLineOptions: what DrawingViewService.GetImageStream renders.
namespace CommunityToolkit.Maui.Core;

public class ImageLineOptions
{
    ImageLineOptions(IList<IDrawingLine> lines, Size desiredSize, Paint? background)
    {
        Lines = lines;
        DesiredSize = desiredSize;
        Background = background;
    }

    public IList<IDrawingLine> Lines { get; }
    public Size DesiredSize { get; }
    public Paint? Background { get; }

    public static ImageLineOptions JustLines(IList<IDrawingLine> lines, Size desiredSize, Paint? background = null) => new(lines, desiredSize, background);
}
