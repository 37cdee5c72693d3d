namespace RennoNia.Models.User
{
    /// <summary>
    /// An empty APIUrl means the company is not known.
    /// </summary>
    public class APIUrlResponse
    {
        public string APIUrl { get; set; }
    }
}
