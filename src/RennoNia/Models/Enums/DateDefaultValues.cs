/*
 * One date default, numbered 1, so default(DateDefaultValues) names no member.
 */
namespace RennoNia.Models.Enums
{
    public enum DateDefaultValues
	{
		CreatedDate = 1,
	}
}
