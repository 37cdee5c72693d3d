// Stands in for Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult of MAUI's Android build, added to
// the net10.0 Platform class as a C# 14 extension member.
using Android.Content.PM;

namespace Microsoft.Maui.ApplicationModel;

public static class PlatformAndroidExtensions
{
    extension(Platform)
    {
        // On Android this completes the pending requests of MAUI's Permissions helpers; on plain net10.0 those
        // helpers never ask Android, so no request waits on the result.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
