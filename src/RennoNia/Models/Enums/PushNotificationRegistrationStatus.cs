/*
 * Registration states. InProgress is 0, so it is the default value.
 */
namespace RennoNia.Models.Enums
{
    public enum PushNotificationRegistrationStatus
	{
		InProgress = 0,
		Successful = 1,
		Failed = 2,
	}
}
