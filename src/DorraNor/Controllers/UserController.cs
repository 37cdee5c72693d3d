/*
 * Wraps the server's User actions; GetUserProfile passes null as the request and returns the
 * ProfileModel in the result.
 */
using RennoNia.Models;
using RennoNia.Models.User;
using DorraNor.ApplicationModule;

namespace DorraNor.Controllers
{
    public class UserController : BaseController
    {
        public UserController(IApplicationContext applicationContext) : base("User", applicationContext)
        {

        }

        public async Task<APIResult<ProfileModel>> GetUserProfile()
        {
            return await ExecutePostAPIAction<ProfileModel>("GetUserProfile", null);
        }
    }
}
