// Stands in for Microsoft.Maui.Controls.Compatibility's UseMauiCompatibility: the app uses no Compatibility control or
// renderer, so there is nothing to register.
namespace Microsoft.Maui.Controls.Compatibility.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder) => builder;
}
