using RennoNia.Models.Notifications;

namespace DorraNor.Notifications
{
	/// <summary>
	/// Tags given to GetDeviceRegistration go into the returned DeviceInstallation.
	/// </summary>
	public interface IPushNotificationService
	{
		DeviceInstallation GetDeviceRegistration(params string[] tags);
		string GetDeviceId();
        void RegisterPushNotifications();
        void SetBadgeNumber(int value);

    }
}
