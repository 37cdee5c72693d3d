/*
 * A client contact: nullable contact and client ids, name, mobile, email, role, an active flag and
 * a nullable HTCContactId.
 */
namespace RennoNia.Models.Client
{
    public class ClientContactModel
    {
        public int? ContactId { get; set; }
        public int? ClientId { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public bool Active { get; set; }
        public string ContactRole { get; set; }
        public int? HTCContactId { get; set; }
    }
}
