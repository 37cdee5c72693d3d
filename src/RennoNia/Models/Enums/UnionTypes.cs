/*
 * Union kinds. None is 0, so default(UnionTypes) selects it.
 */
namespace RennoNia.Models.Enums
{
	public enum UnionTypes
	{
		None = 0,
		Union = 1,
		NonUnion = 2,
		Special = 3
	}
}
