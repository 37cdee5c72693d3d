/*
 * Arrow board lookup parameters: a shift id, a depot override flag and a page number.
 */
namespace RennoNia.Models.ArrowBoard
{
    public class ArrowBoardLookupRequest
    {
        public int ShiftId { get; set; }

        public bool OverrideDepot { get; set; }
        
        public int PageNumber { get; set; }

    }
}
