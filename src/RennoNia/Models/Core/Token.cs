/*
 * Token response fields in snake_case: access and refresh tokens, expires_in as a long, and an
 * employee id.
 */
namespace RennoNia.Models.Core
{
    public class Token
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public long expires_in { get; set; }
        public string employee_id { get; set; }
    }
}
