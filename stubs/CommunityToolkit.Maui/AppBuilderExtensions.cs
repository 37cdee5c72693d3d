// Stands in for CommunityToolkit.Maui's AppBuilderExtensions (UseMauiCommunityToolkit) and the toolkit's
// XAML namespace http://schemas.microsoft.com/dotnet/2022/maui/toolkit.
using CommunityToolkit.Maui;

[assembly: XmlnsDefinition(AppBuilderExtensions.ToolkitXmlns, "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition(AppBuilderExtensions.ToolkitXmlns, "CommunityToolkit.Maui.Converters")]
[assembly: XmlnsDefinition(AppBuilderExtensions.ToolkitXmlns, "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    internal const string ToolkitXmlns = "http://schemas.microsoft.com/dotnet/2022/maui/toolkit";

    // The toolkit's views here need no handlers or services, so there is nothing to register.
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
