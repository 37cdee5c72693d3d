/*
 * One arrow board lookup result: a short id with Rego, make, model and description strings.
 */
namespace RennoNia.Models.ArrowBoard
{
    public class ArrowBoardLookupItem
    {
        public short ArrowBoardId { get; set; }
        public string Rego { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Description { get; set; }
    }
}
