/*
 * Wraps the server's UI actions under the controller name "UI": a POST for the AppSetupModel and a
 * GET whose Model is a string.
 */
using RennoNia.Models;
using RennoNia.Models.UI;
using DorraNor.ApplicationModule;

namespace DorraNor.Controllers
{
    public class UIController : BaseController
    {
        public UIController(IApplicationContext applicationContext) : base("UI", applicationContext)
        {

        }

        public async Task<APIResult<AppSetupModel>> AppSetupModel()
        {
            return await ExecutePostAPIAction<AppSetupModel>("AppSetupModel", null);
        }


        public async Task<APIResult<string>> GetTCAppSetupLastUpdatedDateTime()
        {
            return await ExecuteGetAPIAction<string>("GetTCAppSetupLastUpdatedDateTime", null);
        }
    }
}
