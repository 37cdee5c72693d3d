namespace RennoNia.Models.Extensions;
public static class BooleanExtensions
{
    public static int ToNumericValue(this bool value)
    {
        // For storage or query values that take 1 and 0.
        var returnValue = value ? 1 : 0;
        return returnValue;
    }
    public static string ToNumericStringValue(this bool value)
    {
        var returnValue = value ? "1" : "0";
        return returnValue;
    }
}
