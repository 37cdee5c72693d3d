/*
 * Two strings named error and error_description, bound by exact name.
 */
namespace RennoNia.Models.Core
{
    public class ErrorModel
    {
        public string error { get; set; }
        public string error_description { get; set; }
    }
}
