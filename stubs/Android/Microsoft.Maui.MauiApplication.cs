// Stands in for Microsoft.Maui.MauiApplication of MAUI's Android build: the Android Application that builds the MauiApp.
using Android.Runtime;

namespace Microsoft.Maui;

public abstract class MauiApplication : Android.App.Application, IPlatformApplication
{
    protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    public IServiceProvider Services { get; protected set; } = null!;

    public IApplication Application { get; protected set; } = null!;

    protected abstract MauiApp CreateMauiApp();

    /// <summary>
    /// As on Android: builds the MauiApp, keeps its services and resolves the app's IApplication.
    /// </summary>
    public override void OnCreate()
    {
        IPlatformApplication.Current = this;
        Services = CreateMauiApp().Services;
        Application = Services.GetRequiredService<IApplication>();
        base.OnCreate();
    }
}
