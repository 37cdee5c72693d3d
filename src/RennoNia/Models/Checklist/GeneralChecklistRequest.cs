/*
 * Request with an employee id and the current date as text.
 */
namespace RennoNia.Models.Checklist
{
    public class GeneralChecklistRequest
    {
        public int EmployeeId { get; set; }
        public string CurrentDate { get; set; }
    }
}
