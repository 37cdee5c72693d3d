/*
 * Login outcome: IsSuccess flag, a Token string and an ErrorModel.
 */
namespace RennoNia.Models.Core
{
    public class LoginResponseModel
    {
        public bool IsSuccess { get; set; }
        public string Token { get; set; }
        public ErrorModel Error { get; set; }
    }
}
