/*
 * Maps colour names to SkiaSharp colours and builds a list of those same thirteen names for a
 * picker, each paired with the colour's string form. ToSKColor and GetSkiaColors cover the same
 * names in the same order, so a name taken from an item's Text converts back to its colour.
 */
using SkiaSharp;
using RennoNia.Models;

namespace DorraNor.Extensions;

/// <summary>
/// Class to add SkiaSharp extensions.
/// </summary>
public static class SkiaSharpExtensions
{
    /// <summary>
    /// Gets an SKColor from its string representation.
    /// </summary>
    /// <param name="name">The string representation of the color.</param>
    /// <returns>The corresponding SKColor.</returns>
    public static SKColor ToSKColor(string name)
    {
        // Red is the fallback, so null, unknown or differently cased names such as "black" all
        // give red.
        SKColor value = SKColors.Red;

        // The match is exact and case-sensitive; a name added here also needs an entry in
        // GetSkiaColors before it can be offered in the list.
        switch (name)
        {
            case "Black":
                value = SKColors.Black;
                break;

            case "Blue":
                value = SKColors.Blue;
                break;

            case "Brown":
                value = SKColors.Brown;
                break;

            case "Gray":
                value = SKColors.Gray;
                break;

            case "Green":
                value = SKColors.Green;
                break;

            case "Maroon":
                value = SKColors.Maroon;
                break;

            case "Navy":
                value = SKColors.Navy;
                break;

            case "Orange":
                value = SKColors.Orange;
                break;

            case "Pink":
                value = SKColors.Pink;
                break;

            case "Purple":
                value = SKColors.Purple;
                break;

            case "Red":
                value = SKColors.Red;
                break;

            case "Yellow":
                value = SKColors.Yellow;
                break;

            case "White":
                value = SKColors.White;
                break;
        }

        return value;
    }

    /// <summary>
    /// Function to get the list of SKColors.
    /// </summary>
    /// <remarks>
    /// This is a custom implementation.
    /// </remarks>
    public static List<PhraseItemModel> GetSkiaColors()
    {
        // A new list is built on each call, so callers may change it without affecting later
        // calls. Value holds SKColor.ToString(), a hex string such as "#ff000000" for black, which
        // matches no case in ToSKColor and would fall back to red.
        return new List<PhraseItemModel>
        {
            new PhraseItemModel() { Text = "Black", Value = SKColors.Black.ToString() },
            new PhraseItemModel() { Text = "Blue", Value = SKColors.Blue.ToString() },
            new PhraseItemModel() { Text = "Brown", Value = SKColors.Brown.ToString() },
            new PhraseItemModel() { Text = "Gray", Value = SKColors.Gray.ToString() },
            new PhraseItemModel() { Text = "Green", Value = SKColors.Green.ToString() },
            new PhraseItemModel() { Text = "Maroon", Value = SKColors.Maroon.ToString() },
            new PhraseItemModel() { Text = "Navy", Value = SKColors.Navy.ToString() },
            new PhraseItemModel() { Text = "Orange", Value = SKColors.Orange.ToString() },
            new PhraseItemModel() { Text = "Pink", Value = SKColors.Pink.ToString() },
            new PhraseItemModel() { Text = "Purple", Value = SKColors.Purple.ToString() },
            new PhraseItemModel() { Text = "Red", Value = SKColors.Red.ToString() },
            new PhraseItemModel() { Text = "Yellow", Value = SKColors.Yellow.ToString() },
            new PhraseItemModel() { Text = "White", Value = SKColors.White.ToString() },
        };
    }
}
