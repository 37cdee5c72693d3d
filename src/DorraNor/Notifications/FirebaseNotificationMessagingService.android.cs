/*
 * Handles Firebase Cloud Messaging events on Android. When a new token arrives, it is saved to
 * SettingProvider and the registration status is set to in progress. Then, if an installation id
 * is stored, the device registers with Azure Notification Hubs on a background task. If no id is
 * stored, registration is reported done with no error. A message that carries a notification body
 * is shown as a local notification that opens MainActivity, and App is told a push arrived.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Messaging;
using RennoNia.Models.Enums;
using DorraNorCore.Providers;

namespace DorraNor.Notifications;

/// <summary>
/// The service is exported and filters the Firebase messaging and instance-id actions, so Firebase
/// can deliver tokens and messages to it.
/// </summary>
[Service(Exported = true)]
[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
[IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
public class FirebaseNotificationMessagingService : Firebase.Messaging.FirebaseMessagingService
{
    public override void OnNewToken(string token)
    {
        base.OnNewToken(token);

        // The token is saved before registration because GetDeviceRegistration reads
        // PushChannelToken and returns null while it is empty.
        SettingProvider.PushChannelToken = token;
        PushNotificationService.SetRegistrationStatus(PushNotificationRegistrationStatus.InProgress);

        if (PushNotificationService.HasInstallationId())
        {
            RegisterWithAzureNotificationHub();
        }
        else
        {
            PushNotificationService.OnPushNotificationRegistrationDone(null);
        }
    }

    public override void OnMessageReceived(RemoteMessage message)
    {
        RemoteMessage.Notification notification = message.GetNotification();

        // Messages with no notification part or an empty body, such as data-only messages, are
        // dropped. App is not told about them.
        if (notification == null || string.IsNullOrEmpty(notification.Body))
        {
            return;
        }

        SendNotification(notification.Body);
        App.OnForegroundPushNotificationReceived();
    }

    private void SendNotification(string message)
    {
        Intent mIntent = new(this, typeof(VelreTec.MainActivity));
        // ClearTop with SingleTop sends the tap to the MainActivity already running instead of
        // stacking a new copy on top.
        mIntent.AddFlags(ActivityFlags.ClearTop);
        mIntent.AddFlags(ActivityFlags.SingleTop);

        // From API 31 a PendingIntent must state its mutability, so Mutable is added there.
        // OneShot lets the intent fire only once.
        PendingIntentFlags flags = OperatingSystem.IsAndroidVersionAtLeast(31)
            ? PendingIntentFlags.OneShot | PendingIntentFlags.Mutable
            : PendingIntentFlags.OneShot;

        PendingIntent contentIntent = PendingIntent.GetActivity(this, 0, mIntent, flags);

        var notificationBuilder = new AndroidX.Core.App.NotificationCompat.Builder(this, DorraNor.Constants.PushNotificationChannelId)
            .SetContentTitle("QUADEZO Notification")
            .SetSmallIcon(Resource.Mipmap.appicon)
            .SetAutoCancel(true)
            .SetShowWhen(false)
            .SetStyle(new AndroidX.Core.App.NotificationCompat.BigTextStyle().BigText(message))
            .SetContentText(message)
            .SetContentIntent(contentIntent);

        // From Android O a notification has to name a channel to be shown.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
        {
            notificationBuilder.SetChannelId(DorraNor.Constants.PushNotificationChannelId);
        }

        var notificationManager = NotificationManager.FromContext(this);
        // The time in milliseconds, which repeats only after about 24 days. Two notifications
        // posted in the same millisecond share an id, and the later one replaces the earlier.
        var notificationId = (int)(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() % int.MaxValue);

        notificationManager?.Notify(notificationId, notificationBuilder.Build());
    }

    private void RegisterWithAzureNotificationHub()
    {
        // Registration runs on the thread pool, so the Firebase callback returns without waiting.
        // Its result is handed to App.OnPushNotificationRegistrationDone.
        Task.Run(async () =>
        {
            App.OnPushNotificationRegistrationDone(await PushNotificationRegistration.Instance.RegisterDevice());
        });
    }
}
