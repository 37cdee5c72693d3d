/*
 * Reports whether this device can receive push notifications, as an error text.
 */
namespace DorraNor.Notifications
{
    public interface IPushNotificationChecker
    {
        string CheckPushNotificationSupport();
    }
}
