using RennoNia.Models;
using RennoNia.Models.Core;
using DorraNor.ApplicationModule;
using DorraNorCore.Providers;

namespace DorraNor.Controllers
{
    /// <summary>
    /// Hands each call of a typed API client to the application context under the client's
    /// controller name, at the company's stored API URL unless a base URL is given.
    /// </summary>
    public class BaseController
    {
        private readonly string controllerName;
        private readonly IApplicationContext applicationContext;

        public BaseController(string controllerName, IApplicationContext applicationContext)
        {
            this.controllerName = controllerName;
            this.applicationContext = applicationContext;
        }

        protected async Task<APIResult<T>> ExecutePostAPIAction<T>(string action, object request)
        {
            return await ExecutePostAPIAction<T>(SettingProvider.ApiUrl, action, request);
        }

        protected async Task<APIResult<T>> ExecutePostAPIAction<T>(string baseUrl, string action, object request)
        {
            return await applicationContext.ExecutePostAPIAction<T>(baseUrl, controllerName, action, request);
        }

        protected async Task<APIResult<T>> ExecuteGetAPIAction<T>(string action, Dictionary<string, string> parameters)
        {
            return await applicationContext.ExecuteGetAPIAction<T>(SettingProvider.ApiUrl, controllerName, action, parameters);
        }

        protected async Task<APIResult<T>> ExecuteFileUpload<T>(string action, FileUploadRequest request)
        {
            return await applicationContext.ExecuteFileUpload<T>(SettingProvider.ApiUrl, controllerName, action, request);
        }
    }
}
