/*
 * SMS message kinds numbered 1 to 3, so zero names no member.
 */
namespace RennoNia.Models.Enums
{
    public enum SMSMessageTypes
	{
		Notify = 1,
		Cancel = 2,
        Update = 3,
    }
}
