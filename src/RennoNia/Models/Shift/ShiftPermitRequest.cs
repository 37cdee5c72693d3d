namespace RennoNia.Models.Shift
{
    /// <summary>
    /// Activates or deactivates a shift's permit at ActionDateTime; the location is sent when the
    /// device has one.
    /// </summary>
    public class ShiftPermitRequest
    {
        public int ShiftId { get; set; }
        public string ActionDateTime { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Address { get; set; }
    }
}
