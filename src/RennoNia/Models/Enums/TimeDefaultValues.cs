/*
 * One time default, numbered 1, so default(TimeDefaultValues) names no member.
 */
namespace RennoNia.Models.Enums
{
    public enum TimeDefaultValues
	{
		CreatedTime = 1,
	}
}
