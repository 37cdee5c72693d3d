// Stands in for SkiaSharp.Views.Maui.Controls.Hosting's UseSkiaSharp.
namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
    // SKCanvasView here draws without a platform handler, so there is nothing to register.
    public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
}
