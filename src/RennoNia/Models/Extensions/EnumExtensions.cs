/*
 * Reads enum members and their DisplayAttribute names by reflection, and converts between enums,
 * ints, strings and PhraseItemModel lists. GetDisplayName builds on GetAttribute, and
 * GetDisplayNames and ToPhraseItems call it for each member in the order Enum.GetValues returns,
 * falling back to ToStringValue when no display name is set.
 */
using System.Reflection;
using System.ComponentModel.DataAnnotations;

namespace RennoNia.Models.Extensions;

public static class EnumExtensions
{
    public static string? GetName<T> (object value)
    {
        return Enum.GetName(typeof(T), value);
    }

    /// <summary>
    /// Looks up the field named by value.ToString(), so value must be a single named member;
    /// otherwise GetMember returns an empty array and the [0] index throws. Returns null when the
    /// member has no attribute of type T.
    /// </summary>
    public static T GetAttribute<T>(this Enum value) where T : Attribute
    {
        var type = value.GetType();
        var name = value.ToString();
        var attribute = type.GetMember(name)[0].GetCustomAttributes(typeof(T), false).FirstOrDefault();
        return (T)attribute;
    }

    public static string GetDisplayName(this Enum value)
    {
        var attribute = GetAttribute<DisplayAttribute>(value);

        if (attribute != null)
        {
            return attribute.Name;
        }

        return string.Empty;
    }

    public static List<string> GetDisplayNames<T>()
    {
        var headings = new List<string>();

        foreach (Enum item in Enum.GetValues(typeof(T)))
        {
            var displayName = item.GetDisplayName();
            var heading = String.IsNullOrEmpty(displayName) ? item.ToStringValue() : displayName;
            headings.Add(heading);
        }

        return headings;
    }

    public static List<string> GetEnumValues<T>()
    {
        var headings = new List<string>();

        foreach (Enum item in Enum.GetValues(typeof(T)))
        {
            headings.Add(item.ToString());
        }

        return headings;
    }

    public static T ToEnumValue<T>(this int value)
    {
        // Enum.ToObject does not check that the value is defined, so 99 gives a T holding 99 with
        // no name.
        return (T)Enum.ToObject(typeof(T), value);
    }

    public static T ToEnumValue<T>(this string value)
    {
        // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name;
        // numeric text such as "2" is also accepted.
        return (T)Enum.Parse(typeof(T), value);
    }

    public static List<PhraseItemModel> ToPhraseItems<T>()
    {
        var phraseItems = new List<PhraseItemModel>();

        foreach (Enum item in Enum.GetValues(typeof(T)))
        {
            var displayName = item.GetDisplayName();
            var text = String.IsNullOrEmpty(displayName) ? item.ToStringValue() : displayName;
            var value = item.ToStringValue();
            var id = item.GetHashCode();

            var phraseItem = new PhraseItemModel
            {
                Id = id,
                Text = text,
                Value = value
            };

            phraseItems.Add(phraseItem);
        }

        return phraseItems;
    }
}
