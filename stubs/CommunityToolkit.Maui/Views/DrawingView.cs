// Stands in for CommunityToolkit.Maui.Views.DrawingView and DrawingLine: a view that holds the lines drawn on it.
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Views;

/// <summary>
/// The device host draws by adding a DrawingLine (with this view's LineColor and LineWidth) to Lines.
/// </summary>
public class DrawingView : View
{
    public static readonly BindableProperty LinesProperty = BindableProperty.Create(nameof(Lines), typeof(ObservableCollection<IDrawingLine>), typeof(DrawingView),
        defaultValueCreator: _ => new ObservableCollection<IDrawingLine>());

    public static readonly BindableProperty LineColorProperty = BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(DrawingView), Colors.Black);

    public static readonly BindableProperty LineWidthProperty = BindableProperty.Create(nameof(LineWidth), typeof(float), typeof(DrawingView), 5f);

    public ObservableCollection<IDrawingLine> Lines
    {
        get => (ObservableCollection<IDrawingLine>)GetValue(LinesProperty);
        set => SetValue(LinesProperty, value);
    }

    public Color LineColor
    {
        get => (Color)GetValue(LineColorProperty);
        set => SetValue(LineColorProperty, value);
    }

    public float LineWidth
    {
        get => (float)GetValue(LineWidthProperty);
        set => SetValue(LineWidthProperty, value);
    }

    public void Clear() => Lines.Clear();
}

public class DrawingLine : IDrawingLine
{
    public ObservableCollection<PointF> Points { get; set; }
    public Color LineColor { get; set; }
    public float LineWidth { get; set; }
}
