/*
 * Drives the sign-in screen from the user name, password and company the user enters. It blocks
 * login until push notification registration has settled. On the login command it resolves the
 * company to an API address and authenticates. On success it stores the token details in settings,
 * registers push notifications again and moves to app setup. Busy serves both as the guard against
 * overlapping logins and as the blocked state set by CheckLoginStatus.
 */
using System;
using System.Threading.Tasks;
using DorraNor.ApplicationModule;
using DorraNor.Services;
using DorraNorCore.Providers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Enums;
using System.Windows.Input;

namespace DorraNor.ViewModels.Account
{
    public class LoginViewModel : ViewModelBase
    {
        #region Data Members

        private string userName;

        private string passWord;

        private string companyName;

        private bool canLogin;

        private bool validUserName;

        private bool validPassword;

        private bool validCompany;

        private ICommand loginCommand;
        #endregion

        #region Properties
        readonly ApplicationContext applicationContext;

        /// <summary>
        /// Each setter compares first, using ordinal comparison for strings, and raises a change
        /// notification only when the value really differs.
        /// </summary>
        public string UserName { get => userName; set { if (string.Equals(userName, value, StringComparison.Ordinal)) return; userName = value; UpdateProperty(nameof(UserName)); } }
        public string PassWord { get => passWord; set { if (string.Equals(passWord, value, StringComparison.Ordinal)) return; passWord = value; UpdateProperty(nameof(PassWord)); } }
        public string CompanyName { get => companyName; set { if (string.Equals(companyName, value, StringComparison.Ordinal)) return; companyName = value; UpdateProperty(nameof(CompanyName)); } }
        public bool CanLogin { get => canLogin; set { if (canLogin == value) return; canLogin = value; UpdateProperty(nameof(CanLogin)); } }
        public bool ValidUserName { get => validUserName; set { if (validUserName == value) return; validUserName = value; UpdateProperty(nameof(ValidUserName)); } }
        public bool ValidPassword { get => validPassword; set { if (validPassword == value) return; validPassword = value; UpdateProperty(nameof(ValidPassword)); } }
        public bool ValidCompany { get => validCompany; set { if (validCompany == value) return; validCompany = value; UpdateProperty(nameof(ValidCompany)); } }

        public ICommand LoginCommand { get => loginCommand; set { if (Equals(loginCommand, value)) return; loginCommand = value; UpdateProperty(nameof(LoginCommand)); } }
        #endregion

        #region Constructors
        public LoginViewModel()
        {
            #region Section 1 : Not Bindable 
            // This runs before the context and command exist, which works because it only reads
            // settings and sets Busy and CanLogin.
            CheckLoginStatus();
            applicationContext = new ApplicationContext();
            RegisterCommands();
            #endregion
            #region Section 2 : Setup Bindable

            #endregion
            #region Section 3 : Setup Validations
            InitialiseValidations();
            #endregion
        }
        #endregion

        #region Events

        #endregion 

        #region Methods
        public void CheckLoginStatus()
        {
            SetCanLogin(GetCanLogin());
        }

        public void SetCanLogin(bool canLogin)
        {
            // Busy is the inverse of canLogin, so while registration is pending, Login returns
            // early at its Busy check.
            Busy = !canLogin;
            CanLogin = canLogin;
        }

        void RegisterCommands()
        {
            // The command has no CanExecute, so Login itself prevents overlapping runs through the
            // Busy check.
            LoginCommand = new Command(async () => await Login());
        }

        async Task Login()
        {
            // Messages are cleared before the Busy check, so even a blocked attempt removes the
            // waiting message set by GetCanLogin.
            ClearMessage();
            if (Busy) return;
            if (IsConnected)
            {
                if (ValidateLogin())
                {
                    Busy = true;
                    // Spaces are stripped from both ends, so " abc " becomes "abc". This trimmed
                    // value is used for the lookup and is also the company saved on success.
                    var company = CompanyName.TrimStart().TrimEnd();
                    // A false result means SetApiUrl has already shown a message, so
                    // authentication is skipped and only Busy is cleared.
                    if(await SetApiUrl(company))
                    {
                        // Authentication runs only after SetApiUrl has saved the resolved address
                        // in settings.
                        var result = await applicationContext.Authenticate(UserName, PassWord);

                        if (result.IsSuccess)
                        {
                            // result.Token is JSON text. It is stored whole as AccessToken, while
                            // its parsed fields supply the expiry and the employee ID.
                            var token = JsonConvert.DeserializeObject<Token>(result.Token);
                            // The expiry is local time now plus expires_in seconds, so a value of
                            // 3600 gives one hour from this moment.
                            var expiryDateTime = DateTime.Now.AddSeconds(token.expires_in);
                            SettingProvider.AccessToken = result.Token;
                            SettingProvider.TokenExpiryDateTime = expiryDateTime;
                            SettingProvider.EmployeeID = token.employee_id;
                            SettingProvider.Company = company;
                            // This is awaited, so navigation happens only after the registration
                            // status has been set to Successful or Failed.
                            await RegisterPushNotifications();
                            NavigationService.AppSetupPage();
                        }
                        else
                        {
                            if (result.Error != null)
                            {
                                SetMessage(result.Error.error_description, true);
                            }
                            else
                            {
                                SetMessage("Login failed.", true);
                            }
                        }
                        Busy = false;
                    }
                    else
                    {
                        Busy = false;
                    }
                }
            }
            else
            {
                // With no connection, Busy is left unchanged and the validation flags are not
                // updated.
                SetMessage("Network connection is required.",true);
            }
        }

        async Task<bool> SetApiUrl(string company)
        {
            bool returnValue = false;
            APIUrlRequest apiUrlRequest = new() { Company = company };
            // Looks up the API address for the company. A successful call that returns an empty
            // address is treated as an unknown company and clears any previously stored address.
            var result = await applicationContext.shiftController.GetApiUrl(apiUrlRequest);
            if (result.IsSuccess)
            {
                RennoNia.Models.User.APIUrlResponse apiUrlResponse = result.Model;
                if (!string.IsNullOrEmpty(apiUrlResponse.APIUrl))
                {
                    SettingProvider.ApiUrl = apiUrlResponse.APIUrl;
                    returnValue = true;
                }
                else
                {
                    SettingProvider.ApiUrl = string.Empty;
                    SetMessage("Invalid Company.", true);
                }
            }
            else
            {
                // When the call fails, ApiUrl keeps whatever address was stored before.
                SetMessage(result.ScriptException.Message, true);
            }
            return returnValue;
        }

        #region Validation
        void InitialiseValidations()
        {
            // All flags start true, so no field shows as invalid before the first login attempt.
            ValidUserName = true;
            ValidPassword = true;
            ValidCompany = true;
        }

        bool ValidateLogin()
        {
            // Only null or empty fails here. A company of only spaces passes and is trimmed to
            // empty before the lookup.
            ValidUserName = !string.IsNullOrEmpty(UserName);
            ValidPassword = !string.IsNullOrEmpty(PassWord);
            ValidCompany = !string.IsNullOrEmpty(CompanyName);
            return ValidUserName && ValidPassword && ValidCompany;
        }
        #endregion

        /// <summary>
        /// Login is allowed once either an installation ID or a platform token exists, provided
        /// registration is not InProgress. Otherwise a waiting message is shown.
        /// </summary>
        bool GetCanLogin()
        {
            var notificationHubInstallationId = SettingProvider.NotificationHubInstallationId;
            var pushNotificationRegistrationStatus = SettingProvider.PushNotificationRegistrationStatus;
            string token = null;

            // Android and WinUI use the push channel token and iOS uses the device token. On other
            // platforms the token stays null, so only the installation ID can allow login.
            if(DeviceInfo.Current.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                token = SettingProvider.PushChannelToken;
            }
            else if(DeviceInfo.Platform == DevicePlatform.iOS)
            {
                token = SettingProvider.IOSDeviceToken;
            }

            if((string.IsNullOrEmpty(notificationHubInstallationId) && string.IsNullOrEmpty(token)) || 
                pushNotificationRegistrationStatus == PushNotificationRegistrationStatus.InProgress.ToString())
            {
                SetMessage("Waiting for Push Notification Registration to complete.",false);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the error text, where null or empty means success. The status and error saved in
        /// settings here are what the profile screen later displays.
        /// </summary>
        async Task<string> RegisterPushNotifications()
        {
            SettingProvider.PushNotificationRegistrationStatus = PushNotificationRegistrationStatus.InProgress.ToString();
            var result = await applicationContext.RegisterDeviceToAzureNH();
            SettingProvider.PushNotificationRegistrationError = result;
            SettingProvider.PushNotificationRegistrationStatus = string.IsNullOrEmpty(result) ? PushNotificationRegistrationStatus.Successful.ToString() : PushNotificationRegistrationStatus.Failed.ToString();
            return result;
        }
        #endregion
    }
}
