/*
 * Contract for push setup on a platform: the hub device installation, requesting registration, the
 * badge number and the device id.
 */
using RennoNia.Models.Enums;
using RennoNia.Models.Notifications;

namespace DorraNor.Notifications
{
    public interface IPushNotificationService
    {
        DeviceInstallation GetDeviceRegistration(params string[] tags);

        void SetBadgeNumber(int value);

        void RegisterPushNotifications();

        string GetDeviceId();
    }
}
