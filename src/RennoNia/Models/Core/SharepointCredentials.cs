/*
 * Holds a SharePoint URL with a user name and password.
 */
namespace RennoNia.Models.Core
{
    public class SharepointCredentials
    {
        public string SPUrl { get; set; }
        public string SPUserName { get; set; }
        public string SPPassword { get; set; }
    }
}
