/*
 * Android push registration, with its state kept in SettingProvider: the registration status, the
 * FCM token and the hub installation id. The static members are called by the Firebase messaging
 * service. Asking for registration deletes the FCM token and fetches a new one, which Firebase
 * reports to OnNewToken. That handler then stores it and registers the device.
 */
using Android.Gms.Extensions;
using Firebase.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RennoNia.Models.Enums;
using RennoNia.Models.Notifications;
using DorraNorCore.Providers;

namespace DorraNor.Notifications
{
    internal class PushNotificationService : IPushNotificationService
    {
        public static void SetRegistrationStatus(PushNotificationRegistrationStatus status)
        {
            // Stored as the enum member's name, for example "InProgress".
            SettingProvider.PushNotificationRegistrationStatus = status.ToString();
        }

        public static bool HasInstallationId()
        {
            var installationId = SettingProvider.NotificationHubInstallationId;
            return !string.IsNullOrEmpty(installationId);
        }

        public static void OnPushNotificationRegistrationDone(string error)
        {
            // The done callback runs on the thread pool and not on the caller's thread.
            Task.Run(() =>
            {
                App.OnPushNotificationRegistrationDone(error);
            });
        }

        /// <summary>
        /// Ensures an installation id exists before the token check, so a null result can still
        /// leave a newly created id saved.
        /// </summary>
        public DeviceInstallation GetDeviceRegistration(params string[] tags)
        {
            var installationId = GetInstallationId();
            var pushChannel = SettingProvider.PushChannelToken;

            if (string.IsNullOrEmpty(pushChannel))
                return null;

            // "fcmV1" names the FCM v1 platform for Azure Notification Hubs. Tags are copied into
            // a new collection, and the template set starts empty.
            return new DeviceInstallation
            {
                InstallationId = installationId,
                Platform = "fcmV1",
                PushChannel = pushChannel,
                Tags = [.. tags],
                Templates = new Dictionary<string, PushTemplate>()
            };
        }

        public string GetDeviceId()
        {
            return GetInstallationId();
        }

        public void RegisterPushNotifications()
        {
            Task.Run(async () =>
            {
                _ = await FirebaseMessaging.Instance.DeleteToken();
                _ = await FirebaseMessaging.Instance.GetToken();
            });
        }

        public void SetBadgeNumber(int value)
        {
        }

        /// <summary>
        /// Creates a GUID once and saves it, so later calls and GetDeviceId return the same id. A
        /// blank or whitespace value counts as missing.
        /// </summary>
        private string GetInstallationId()
        {
            var installationId = SettingProvider.NotificationHubInstallationId;

            if (string.IsNullOrWhiteSpace(installationId))
            {
                installationId = Guid.NewGuid().ToString();
                SettingProvider.NotificationHubInstallationId = installationId;
            }

            return installationId;
        }
    }
}
