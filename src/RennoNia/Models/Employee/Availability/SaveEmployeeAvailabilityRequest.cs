/*
 * Saves one availability entry. The request sends the entry's linked record with its day and night
 * flags, and the response returns the record with any warning.
 */
namespace RennoNia.Models.Employee.Availability
{
    public class SaveEmployeeAvailabilityRequest
    {
        public Core.LinkedItem EmployeeAvailability { get; set; }
        public bool AvailableDay { get; set; }
        public bool AvailableNight { get; set; }
    }

    public class SaveEmployeeAvailabilityResponse
    {
        public Core.LinkedItem EmployeeAvailability { get; set; }
        public string AvailabilityWarning { get; set; }
    }
}
