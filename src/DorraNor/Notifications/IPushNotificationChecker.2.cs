namespace DorraNor.Notifications
{
	/// <summary>
	/// Reports push support as a string.
	/// </summary>
	public interface IPushNotificationChecker
	{
		string CheckPushNotificationSupport();
	}
}
