/*
 * Pairs an employee id with an optional count of fatigue management days.
 */
namespace RennoNia.Models.Employee
{
    public class EmployeeFatigueManagementModel
    {
        public int EmployeeId { get; set; }
        public int? FatigueManagementDays { get; set; }
    }
}
