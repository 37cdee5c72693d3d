/*
 * Declares how to sign in and call a web API. Each call names a base URL, a controller and an
 * action, and returns its result wrapped in an APIResult of the requested type.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using RennoNia.Models;
using RennoNia.Models.Core;

namespace DorraNor.ApplicationModule
{
    public interface IApplicationContext
    {
        Task<LoginResponseModel> Authenticate(string userName, string passWord);
        Task<APIResult<T>> ExecutePostAPIAction<T>(string baseUrl, string controller, string action, object request);
        /// <summary>
        /// The GET call takes string parameters, while post and upload take a request object.
        /// </summary>
        Task<APIResult<T>> ExecuteGetAPIAction<T>(string baseUrl, string controller, string action, Dictionary<string, string> parameters);
        Task<APIResult<T>> ExecuteFileUpload<T>(string baseUrl, string controller, string action, FileUploadRequest request);
    }
}
