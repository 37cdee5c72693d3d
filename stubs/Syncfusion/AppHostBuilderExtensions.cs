// Stands in for Syncfusion.Maui.Core.Hosting's ConfigureSyncfusionCore.
namespace Syncfusion.Maui.Core.Hosting;

public static class AppHostBuilderExtensions
{
    // The stand-in viewer needs no handlers or services, so there is nothing to register.
    public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
}
