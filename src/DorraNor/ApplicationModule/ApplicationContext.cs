/*
 * Wraps the app's HTTP calls to the server. Authenticate posts credentials as a form to the Token
 * endpoint, and RegisterDeviceToAzureNH registers the device's push channel. The Execute* methods
 * send JSON, query-string or multipart requests to {baseUrl}/api/{controller}/{action} and return
 * an APIResult<T>. They read the stored access token from Preferences on every call, so a token
 * saved after login takes effect on the next request. Failures inside ExecuteAPIAction never throw
 * out of it; they come back as an APIResult with IsSuccess false, built by GetErrorResult.
 */
using System.Net;
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Notifications;
using RennoNia.Models.Shift;
using RennoNia.Models.Shift.Docket;
using DorraNor.Controllers;
using DorraNor.Notifications;
using DorraNor.Provider;

namespace DorraNor.ApplicationModule
{
    public class ApplicationContext : IApplicationContext
    {
        /// <summary>
        /// Each controller is created once per context and is handed this context.
        /// </summary>
        public ShiftController shiftController;
        public SMSController smsController;
        public UserController userController;
        public ChecklistController checklistController;
        public UIController uiController;
        public EmployeeController employeeController;

        /// <summary>
        /// Each controller receives this context while it is still being built; when
        /// ShiftController is constructed, for example, the other five fields are still null.
        /// </summary>
        public ApplicationContext()
        {
            shiftController = new ShiftController(this);
            smsController = new SMSController(this);
            userController = new UserController(this);
            checklistController = new ChecklistController(this);
            uiController = new UIController(this);
            employeeController = new EmployeeController(this);
        }

        /// <summary>
        /// Fills the returned LoginResponseModel on every path: IsSuccess and Token on a 2xx reply,
        /// Error from the server's JSON body otherwise, and a local ErrorModel when sending or
        /// parsing throws.
        /// </summary>
        public async Task<LoginResponseModel> Authenticate(string userName, string passWord)
        {
            LoginResponseModel returnValue = new LoginResponseModel();
            var kvpUserName = new KeyValuePair<string, string>("username", userName);
            var kvpPassword = new KeyValuePair<string, string>("password", passWord);
            // grant_type=password is the OAuth 2.0 password grant, and FormUrlEncodedContent sends
            // the three pairs as application/x-www-form-urlencoded.
            var kvpGrantType = new KeyValuePair<string, string>("grant_type", "password");
            List<KeyValuePair<string, string>> loginData = new List<KeyValuePair<string, string>>();
            loginData.Add(kvpUserName);
            loginData.Add(kvpPassword);
            loginData.Add(kvpGrantType);

            try
            {
                // The default for the server base URL is empty here, whereas
                // RegisterDeviceToAzureNH falls back to Configuration.baseUrl.
                var apiUrl = Preferences.Get(Constants.apiUrlKey, string.Empty);

                string url = $"{apiUrl}/Token";
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new FormUrlEncodedContent(loginData);

                HttpResponseMessage response = await HTTPClientProvider.GetInstance().SendAsync(request);

                // The body is read before the status check because both branches parse it, either
                // as a token or as an ErrorModel.
                var responseData=await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    var token = Newtonsoft.Json.JsonConvert.DeserializeObject<Token>(responseData);
                    // The raw JSON body is stored, not the parsed object; it has the same Token
                    // shape that ExecuteAPIAction parses from Constants.AccessTokenKey to get
                    // access_token.
                    returnValue.Token = responseData;
                    returnValue.IsSuccess = true;
                }
                else
                {
                    // Malformed JSON in a failure body throws here and is handled by the catch
                    // below.
                    var error=Newtonsoft.Json.JsonConvert.DeserializeObject<ErrorModel>(responseData);
                    returnValue.Error = error;
                }
            }
            catch (Exception ex)
            {
                // Network failures and JSON parse errors both end here, with the exception text in
                // error_description.
                returnValue.Error=new ErrorModel();
                returnValue.Error.error = "Login Failed.";
                returnValue.Error.error_description = ex.Message;
            }
            return returnValue;
        }

        /// <summary>
        /// A null or empty result means the device was registered; any other value is a message
        /// explaining why it was not.
        /// </summary>
        public async Task<string> RegisterDeviceToAzureNH()
        {
            string returnValue = string.Empty;
            var notificationCheck = DependencyService.Get<IPushNotificationChecker>();
            // A non-empty answer from the platform checker is returned unchanged, and registration
            // is skipped.
            returnValue = notificationCheck.CheckPushNotificationSupport();
            if (string.IsNullOrEmpty(returnValue))
            {
                List<string> userTags = new List<string>();
                var employeeId = Preferences.Get(Constants.EmployeeIDKey, string.Empty);
                var companyId = Preferences.Get(Constants.CompanyKey, string.Empty);
                // The tag is added only when both IDs are stored, otherwise the registration gets
                // an empty tag array; with company 7 and employee 42 the tag is "7-42".
                if (!string.IsNullOrEmpty(employeeId) && !string.IsNullOrEmpty(companyId))
                {
                    string tagValue = string.Format("{0}-{1}", companyId, employeeId);
                    userTags.Add(tagValue);
                }
                 var deviceToken = DependencyService.Get<IPushNotificationService>().GetDeviceRegistration(userTags.ToArray());

                // A null registration skips the server call and returns the message below.
                if (deviceToken != null)
                {
                    var apiUrl = Preferences.Get(Constants.apiUrlKey, Configuration.baseUrl);

                    var url = $"{apiUrl}/api/Notification/RegisterToAzureNH";

                    HttpContent content = null;
                    content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(deviceToken), System.Text.Encoding.UTF8, "application/json");

                    try
                    {
                        System.Net.Http.HttpClient client = HTTPClientProvider.GetInstance();
                        // No call sets headers on the shared client, so this request goes
                        // unauthenticated.
                        HttpResponseMessage response = await client.PostAsync(url, content);
                        if (response.IsSuccessStatusCode)
                        {
                            // A 2xx reply can still report failure inside the APIResult, and then
                            // the server's message becomes the result; otherwise the checker's
                            // null or empty value is returned.
                            APIResult<bool> apiResult= Newtonsoft.Json.JsonConvert.DeserializeObject<APIResult<bool>>(await response.Content.ReadAsStringAsync());
                            if (apiResult.IsSuccess==false)
                            {
                                returnValue = apiResult.ScriptException.Message;
                            }
                            return returnValue;
                        }
                        else
                        {
                            returnValue = "Push notification registration request failed  with status code:" + response.StatusCode.ToString();
                            return returnValue;
                        }
                    }
                    catch(Exception ex)
                    {
                        // Network errors and malformed response JSON both surface as the exception
                        // message.
                        returnValue = ex.Message;
                        return returnValue;
                    }
                }
                else
                {
                    returnValue = "Push notification registration failed. Firebase Pushchannel token not available.";
                    return returnValue;
                }
            }
            return returnValue;
        }


        /// <summary>
        /// A null request sends no body at all rather than the JSON literal null.
        /// </summary>
        async public Task<APIResult<T>> ExecutePostAPIAction<T>(string baseUrl,string controller,string action, object request)
        {
            HttpContent content = null;
            if (request != null)
            {
                content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json");
            }
            return await ExecuteAPIAction<T>(baseUrl,controller, action, HttpMethod.Post, content);
        }

        async public Task<APIResult<T>> ExecuteGetAPIAction<T>(string baseUrl, string controller, string action, Dictionary<string, string> parameters)
        {
            string query=string.Empty;
            if (parameters != null)
            {
                // FormUrlEncodedContent only builds the escaped query: {"folderPath","Docs/HR"}
                // gives folderPath=Docs%2FHR. Null parameters leave the query empty, so no ? is
                // added.
                query = await new FormUrlEncodedContent(parameters).ReadAsStringAsync();
            }
            return await ExecuteAPIAction<T>(baseUrl, controller, action, HttpMethod.Get, null, query);
        }
        /// <summary>
        /// Only GET is told apart, and any other httpMethod is sent as POST with the content. The
        /// stored token string is JSON whose access_token goes into a Bearer header; with no stored
        /// token, the header carries an empty token.
        /// </summary>
        async public Task<APIResult<T>> ExecuteAPIAction<T>(string baseUrl, string controller, string action, HttpMethod httpMethod, HttpContent content=null, string query=null)
        {
            try
            {
                var url = $"{baseUrl}/api/{controller}/{action}";

                var jwtToken = Preferences.Get(Constants.AccessTokenKey, string.Empty);
                var jwtAccessToken = string.Empty;
                if (!string.IsNullOrEmpty(jwtToken))
                {
                    // A stored value that is not valid Token JSON throws here and becomes an error
                    // result through the general catch.
                    jwtAccessToken = Newtonsoft.Json.JsonConvert.DeserializeObject<Token>(jwtToken).access_token;
                }

                System.Net.Http.HttpClient client = HTTPClientProvider.GetInstance();
                // The HttpClient is shared, so the bearer header goes on each request, never on
                // the client, where concurrent calls would overwrite each other's header.
                var authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", jwtAccessToken);

                HttpResponseMessage response = null;
                if (httpMethod == HttpMethod.Get)
                {
                    // The query is appended only for GET and only when it is non-empty; for POST
                    // it is ignored.
                    if (!String.IsNullOrEmpty(query))
                    {
                        url = url + "?" + query;
                    }
                    response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Get, url) { Headers = { Authorization = authorization } });
                }
                else
                {
                    response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Post, url) { Content = content, Headers = { Authorization = authorization } });
                }
                // On a 2xx reply the body is parsed as APIResult<T> as it is, so the server's
                // IsSuccess and ScriptException reach the caller unchanged.
                if (response.IsSuccessStatusCode)
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<APIResult<T>>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    // Only a 401 asks the user to log in again; any other status is named.
                    bool unAuthorizedAccess = response.StatusCode == HttpStatusCode.Unauthorized;
                    string error = unAuthorizedAccess ? "Authentication Failed. Please re-login." : "Request failed with status code: " + response.StatusCode.ToString();
                    return GetErrorResult<T>(error, unAuthorizedAccess);
                }
            }
            catch (TaskCanceledException )
            {
                // HttpClient timeouts surface as TaskCanceledException and get this reload
                // message. This catch has to stay before the general one, which would otherwise
                // take every exception.
                return GetErrorResult<T>("The previous page load was interrupted, please reload page.");
            }
            catch (Exception ex)
            {
                return GetErrorResult<T>(ex.Message);
            }
        }

        /// <summary>
        /// The multipart body is built before the try, so a null FileUploadItems, or a failure
        /// while adding parts, throws to the caller instead of returning an error result. Token and
        /// status handling then match ExecuteAPIAction.
        /// </summary>
        async public Task<APIResult<T>> ExecuteFileUpload<T>(string baseUrl, string controller, string action, FileUploadRequest request)
        {
            var url = $"{baseUrl}/api/{controller}/{action}";

            var multiForm = new MultipartFormDataContent();

            foreach (var item in request.FileUploadItems)
            {
                // Each file part uses the file name, wrapped in double quotes, as both the form
                // field name and the file name.
                multiForm.Add(new StreamContent(item.FileStream), "\"" + item.FileName + "\"", "\"" + item.FileName + "\"");
            }

            // Parameters may be null or empty; each entry becomes a plain string part named by its
            // quoted key.
            if (request.Parameters != null && request.Parameters.Any())
            {
                foreach (var param in request.Parameters)
                {
                    var content = new StringContent(param.Value);
                    multiForm.Add(content, "\"" + param.Key + "\"");
                }
            }

            try
            {
                var jwtToken = Preferences.Get(Constants.AccessTokenKey, string.Empty);
                var jwtAccessToken = string.Empty;
                if (!string.IsNullOrEmpty(jwtToken))
                {
                    jwtAccessToken = Newtonsoft.Json.JsonConvert.DeserializeObject<Token>(jwtToken).access_token;
                }

                System.Net.Http.HttpClient client = HTTPClientProvider.GetInstance();
                var authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", jwtAccessToken);

                // This request is always a POST carrying the multipart form as content.
                HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Post, url) { Content = multiForm, Headers = { Authorization = authorization } });
                if (response.IsSuccessStatusCode)
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<APIResult<T>>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    bool unAuthorizedAccess = response.StatusCode == HttpStatusCode.Unauthorized;
                    string error = unAuthorizedAccess ? "Authentication Failed. Please re-login." : "Request failed with status code: " + response.StatusCode.ToString();
                    return GetErrorResult<T>(error, unAuthorizedAccess);
                }
            }
            catch (TaskCanceledException )
            {
                return GetErrorResult<T>("The previous page load was interrupted, please reload page.");
            }
            catch (Exception ex)
            {
                return GetErrorResult<T>(ex.Message);
            }
        }

        /// <summary>
        /// Model is default(T), which is null for reference types and false for
        /// APIResult&lt;bool&gt;, so IsSuccess has to be checked before reading it.
        /// unAuthorizedAccess is true only in the 401 branches.
        /// </summary>
        private APIResult<T> GetErrorResult<T>(string error, bool unAuthorizedAccess = false)
        {
            return new APIResult<T>()
            {
                IsSuccess = false,
                ScriptException = new APIException()
                {
                    Message = error,
                    UnAuthorizedAccess = unAuthorizedAccess
                },
                Model = default(T)
            };
        }
    }
}
