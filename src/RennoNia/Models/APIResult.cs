namespace RennoNia.Models
{
    /// <summary>
    /// Envelope of every API reply: check IsSuccess before reading Model; on failure
    /// ScriptException says why.
    /// </summary>
    public class APIResult<T>
    {
        public bool IsSuccess { get; set; }
        public T Model { get; set; }
        public APIException ScriptException { get; set; }
    }

    /// <summary>
    /// UnAuthorizedAccess is set when the server refused the token, so the user must log in again.
    /// </summary>
    public class APIException
    {
        public string Message { get; set; }
        public bool UnAuthorizedAccess { get; set; }
    }
}
