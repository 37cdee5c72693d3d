/*
 * Android entry point for the MAUI app, handing app construction to MauiProgram.CreateMauiApp.
 */
using Android.App;
using Android.Runtime;

namespace VelreTec;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
