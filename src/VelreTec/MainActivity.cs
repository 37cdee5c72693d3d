/*
 * Main launcher activity for the MAUI app. When it is created it registers a high-importance push
 * notification channel. On each start on Android 13 (API 33) or later it asks for the
 * post-notifications permission. Permission results are passed on to MAUI's platform layer.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;
using System;
using DorraNor;

namespace VelreTec {
  /// <summary>
  /// The listed configuration changes are handled without Android destroying and recreating the
  /// activity.
  /// </summary>
  [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
  public class MainActivity : MauiAppCompatActivity {
    #region Protected Methods

    protected override void OnCreate(Bundle savedInstanceState) {
      base.OnCreate(savedInstanceState);

      CreateNotificationChannel();
    }

    protected override void OnStart() {
      base.OnStart();

      if (OperatingSystem.IsAndroidVersionAtLeast(33)) {
        var permissions = new string[] { Android.Manifest.Permission.PostNotifications };
        // The check runs on every start, so a user who has not granted the permission is asked
        // again each time the activity starts.
        if (CheckSelfPermission(Android.Manifest.Permission.PostNotifications) != Android.Content.PM.Permission.Granted) {
          RequestPermissions(permissions, 31);
        }
      }
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) {
      // Passing the result to MAUI lets its awaited permission requests finish.
      Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      if (OperatingSystem.IsAndroidVersionAtLeast(23)) {
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      }
    }

    private void CreateNotificationChannel() {
      // Notification channels exist only from Android 8.0 (API 26), so older versions return
      // without creating one.
      if (Build.VERSION.SdkInt < BuildVersionCodes.O) {
        return;
      }

      if (OperatingSystem.IsAndroidVersionAtLeast(26)) {
        string id = Constants.PushNotificationChannelId;
        string name = Constants.PushNotificationChannelName;
        string description = Constants.PushNotificationChannelDescription;
        var channel = new NotificationChannel(id, name, NotificationImportance.High) {
          Description = description
        };

        var manager = (NotificationManager)GetSystemService(NotificationService);
        // Android keeps only one channel per id, so creating it again on a later launch does not
        // add a duplicate.
        manager?.CreateNotificationChannel(channel);
      }
    }

    #endregion
  }
}
