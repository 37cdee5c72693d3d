/*
 * Filters an available employee search by optional depot, shift date text, shift type and name,
 * with paging and an OnlyData flag.
 */
namespace RennoNia.Models.Employee.Operations
{
    public class EmployeeAvailabilityRequest
    {
        public int? DepotId { get; set; }
        public string ShiftDate { get; set; }
        public byte? ShiftTypeId { get; set; }
        public string EmployeeName { get; set; }
        public int PageNumber { get; set; }
        public bool OnlyData { get; set; }
    }
}
