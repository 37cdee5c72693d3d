/*
 * Puts a caption entry at the head of option lists and tests PhraseItemModel entries for a set
 * Value or a non-zero Id. A caption built from text has Id 0 and a null Value, so both HasId and
 * HasValue are false for it.
 */
using RennoNia.Models.Client;

namespace RennoNia.Models.Extensions;

public static class PhraseItemExtensions
{
    public static List<PhraseItemModel>? ToCaptionedList(this List<PhraseItemModel>? items, string captionText)
    {
        return items.ToCaptionedList(new PhraseItemModel
        {
            Text = captionText,
            FormattedText = captionText,
            Id = 0,
            Value = null
        });
    }

    /// <summary>
    /// Inserts into the list and returns that same list, so the caller's list is changed; a null
    /// list gives a new list holding only the caption.
    /// </summary>
    public static List<PhraseItemModel>? ToCaptionedList(this List<PhraseItemModel>? items, PhraseItemModel caption)
    {
        if(items != null)
        {
            items.Insert(0, caption);
            return items;
        }

        return new() { caption };
    }

    public static List<ClientPhraseItemModel>? ToCaptionedList(this List<ClientPhraseItemModel>? items, string captionText)
    {
        return items.ToCaptionedList(new ClientPhraseItemModel
        {
            Text = captionText,
            FormattedText = captionText,
            Id = 0,
            Value = null
        });
    }

    /// <summary>
    /// Unlike the PhraseItemModel overload, this one leaves a null list null and creates no caption
    /// list.
    /// </summary>
    public static List<ClientPhraseItemModel>? ToCaptionedList(this List<ClientPhraseItemModel>? items, ClientPhraseItemModel caption)
    {
        if (items != null)
        {
            items.Insert(0, caption);
        }

        return items;
    }

    public static bool HasValue(this PhraseItemModel? item)
    {
        if (item is not null &&
            !String.IsNullOrEmpty(item.Value))
        {
            return true;
        }

        return false;
    }

    public static bool HasId(this PhraseItemModel? item)
    {
        if (item is not null && 
            item.Id != 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Value is the id as text, so id 7 gives Value "7".
    /// </summary>
    public static PhraseItemModel GetPhraseItem(int id, string text)
    {
        return new PhraseItemModel
        {
            Id = id,
            Text = text,
            FormattedText = text,
            Value = id.ToString(),
        };
    }
}
