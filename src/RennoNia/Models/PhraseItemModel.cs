namespace RennoNia.Models
{
    /// <summary>
    /// One choice of a lookup list; Value holds the choice as text and is empty for a caption.
    /// </summary>
    public class PhraseItemModel
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public string FormattedText { get; set; }
        public string Value { get; set; }
        public bool Selected { get; set; }
        public string ItemGroup { get; set; }
    }
}
