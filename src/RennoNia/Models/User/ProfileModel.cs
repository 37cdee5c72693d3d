/*
 * Plain settable properties: a user name, an employee id and name, an API version string and a
 * leave-request flag.
 */
namespace RennoNia.Models.User
{
    /// <summary>
    /// The signed-in user's profile.
    /// </summary>
    public class ProfileModel
    {
        public string UserName { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string APIVersion { get; set; }
        public bool ShowAppLeaveRequest { get; set; }
    }
}
