namespace RennoNia.Models.Core
{
    /// <summary>
    /// Asks the bootstrap server for a company's API address.
    /// </summary>
    public class APIUrlRequest
    {
        public string Company { get; set; }
    }
}
