// Stands in for CommunityToolkit.Maui.Core.IDrawingLine: one stroke of a DrawingView.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Core;

public interface IDrawingLine
{
    ObservableCollection<PointF> Points { get; set; }
    Color LineColor { get; set; }
    float LineWidth { get; set; }
}
