/*
 * Turns a bool into 1 or 0, either as an int or as the text "1" or "0".
 */
namespace RennoNia.Models.Extensions;
public static class BooleanExtensions
{
    public static int ToNumericValue(this bool value)
    {
        return value ? 1 : 0;
    }
    public static string ToNumericStringValue(this bool value)
    {
        return value ? "1" : "0";
    }
}
