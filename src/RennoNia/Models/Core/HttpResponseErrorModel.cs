/*
 * Holds one Message string for an HTTP error response.
 */
namespace RennoNia.Models.Core
{
    public class HttpResponseErrorModel
    {
        public string Message { get; set; }
    }
}
