/*
 * Pairs an employee id with a decimal count of work hours.
 */
namespace RennoNia.Models.Employee.Operations
{
    public class EmployeeWorkHourItem
    {
        public int EmployeeId { get; set; }
        public decimal WorkHours { get; set; }
    }
}
