/*
 * Submit data for one checklist: finish time as text, optional decimal latitude and longitude, and
 * an address string.
 */
namespace RennoNia.Models.Checklist
{
    public class SubmitChecklistRequest
    {
        public int ChecklistId { get; set; }
        public string FinishDateTime { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Address { get; set; }
    }
}
