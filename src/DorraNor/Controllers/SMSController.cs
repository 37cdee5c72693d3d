/*
 * Wraps the server's SMS actions, fetching an employee's messages and acknowledging them, each
 * posted through the BaseController helper under the controller name "SMS".
 */
using RennoNia.Models;
using RennoNia.Models.SMS;
using DorraNor.ApplicationModule;

namespace DorraNor.Controllers
{
    public class SMSController : BaseController
    {
        public SMSController(IApplicationContext applicationContext) : base("SMS", applicationContext)
        {

        }

        public async Task<APIResult<EmployeeSMSModel>> GetEmployeeSMSes(EmployeeSMSRequest request)
        {
            return await ExecutePostAPIAction<EmployeeSMSModel>("GetEmployeeSMSes", request);
        }


        /// <summary>
        /// The acknowledgement's outcome comes back as an AcknowledgeSMSResponse in the Model.
        /// </summary>
        public async Task<APIResult<AcknowledgeSMSResponse>> AcknowledgeSMS(AcknowledgeSMSRequest request)
        {
            return await ExecutePostAPIAction<AcknowledgeSMSResponse>("AcknowledgeSMS", request);
        }
    }
}
