namespace DorraNor.Resources.Fonts;

/// <summary>
/// Glyphs of the Material Design Icons font (registered as "MIF") that the XAML names.
/// </summary>
public static class MaterialIconFont
{
    public const string Back = "\U000F004D";
    public const string Document = "\U000F0219";
    public const string Folder = "\U000F024B";
    public const string Settings = "\U000F0493";
}
