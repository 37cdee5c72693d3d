/*
 * Field data types numbered from 1, so default(DataTypes), which is zero, names no member.
 */
namespace RennoNia.Models.Enums
{
    public enum DataTypes
	{
		Text = 1,
		TextMultiLine = 2,
		Number = 3,
		Date = 4,
		Time = 5,
		Tickbox = 6,
		MultiSelectTickBoxes = 7,
		OptionButtons = 8,
		DropDownList = 9,
		Signature = 10,
		Drawing = 11,
		UniqueId = 12,
		Document = 13,
	}
}
