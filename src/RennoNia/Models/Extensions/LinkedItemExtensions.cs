/*
 * Tests whether a LinkedItem has an Id and renders it as query-string pairs.
 */
using RennoNia.Models.Core;

namespace RennoNia.Models.Extensions;

#nullable enable
public static class LinkedItemExtensions
{
    public static bool HasValue(this LinkedItem? item)
    {
        if (item is null || !item.Id.HasValue)
        {
            return false;
        }

        return true;
    }
    public static string ToQueryString(this LinkedItem? item, 
        string idKey = "id", string entityKey = "e", string signatureKey = "s")
    {
        // With Id 5 and the default keys the text reads "id=5&e=<Entity>&s=<Signature>"; an item
        // with no Id gives an empty string.
        if (item.HasValue())
        {
            return $"{idKey}={item!.Id}&{entityKey}={item.Entity}&{signatureKey}={item.Signature}";
        }

        return string.Empty;
    }
}
#nullable disable
