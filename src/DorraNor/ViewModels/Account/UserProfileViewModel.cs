/*
 * Backs the profile screen. It loads the signed-in user's profile from the API and combines it
 * with the stored company and with app version and device details. It also shows the stored push
 * notification status, error and token, and lets the user retry registration only after a failure.
 * Logging out clears the access token and returns to login. Busy guards the profile load and is
 * also raised while a registration retry runs, until the status is refreshed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using DorraNor.ApplicationModule;
using DorraNor.Notifications;
using DorraNor.Services;
using DorraNorCore.Providers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Enums;
using RennoNia.Models.User;
using System.Windows.Input;

namespace DorraNor.ViewModels.Account
{
    public class UserProfileViewModel : ViewModelBase
    {
        #region Data Members

        private string userName;

        private int employeeId;

        private string employeeName;

        private string companyCode;

        private string appBuildVersion;

        private string apiVersion;

        private string appVersionNumber;

        private string deviceManufacturer;

        private string deviceOSVersion;

        private string deviceModel;

        private string deviceName;

        private bool showAppLeaveRequest;

        private string pushNotificationStatus;

        private string pushNotificationError;

        private bool canRegisterPushNotifications;

        private string pushNotificationDeviceToken;

        private ICommand registerPushNotificationCommand;
        #endregion

        #region Properties

        readonly ApplicationContext applicationContext;

        /// <summary>
        /// Each setter compares first, using ordinal comparison for strings, and raises a change
        /// notification only when the value really differs.
        /// </summary>
        public string UserName { get => userName; set { if (string.Equals(userName, value, StringComparison.Ordinal)) return; userName = value; UpdateProperty(nameof(UserName)); } }
        public int EmployeeId { get => employeeId; set { if (employeeId == value) return; employeeId = value; UpdateProperty(nameof(EmployeeId)); } }
        public string EmployeeName { get => employeeName; set { if (string.Equals(employeeName, value, StringComparison.Ordinal)) return; employeeName = value; UpdateProperty(nameof(EmployeeName)); } }
        public string CompanyCode { get => companyCode; set { if (string.Equals(companyCode, value, StringComparison.Ordinal)) return; companyCode = value; UpdateProperty(nameof(CompanyCode)); } }
        public string AppBuildVersion { get => appBuildVersion; set { if (string.Equals(appBuildVersion, value, StringComparison.Ordinal)) return; appBuildVersion = value; UpdateProperty(nameof(AppBuildVersion)); } }
        public string APIVersion { get => apiVersion; set { if (string.Equals(apiVersion, value, StringComparison.Ordinal)) return; apiVersion = value; UpdateProperty(nameof(APIVersion)); } }
        public string AppVersionNumber { get => appVersionNumber; set { if (string.Equals(appVersionNumber, value, StringComparison.Ordinal)) return; appVersionNumber = value; UpdateProperty(nameof(AppVersionNumber)); } }
        public string DeviceManufacturer { get => deviceManufacturer; set { if (string.Equals(deviceManufacturer, value, StringComparison.Ordinal)) return; deviceManufacturer = value; UpdateProperty(nameof(DeviceManufacturer)); } }
        public string DeviceOSVersion { get => deviceOSVersion; set { if (string.Equals(deviceOSVersion, value, StringComparison.Ordinal)) return; deviceOSVersion = value; UpdateProperty(nameof(DeviceOSVersion)); } }
        public string DeviceModel { get => deviceModel; set { if (string.Equals(deviceModel, value, StringComparison.Ordinal)) return; deviceModel = value; UpdateProperty(nameof(DeviceModel)); } }
        public string DeviceName { get => deviceName; set { if (string.Equals(deviceName, value, StringComparison.Ordinal)) return; deviceName = value; UpdateProperty(nameof(DeviceName)); } }
        public bool ShowAppLeaveRequest { get => showAppLeaveRequest; set { if (showAppLeaveRequest == value) return; showAppLeaveRequest = value; UpdateProperty(nameof(ShowAppLeaveRequest)); } }
        public string PushNotificationStatus { get => pushNotificationStatus; set { if (string.Equals(pushNotificationStatus, value, StringComparison.Ordinal)) return; pushNotificationStatus = value; UpdateProperty(nameof(PushNotificationStatus)); } }
        public string PushNotificationError { get => pushNotificationError; set { if (string.Equals(pushNotificationError, value, StringComparison.Ordinal)) return; pushNotificationError = value; UpdateProperty(nameof(PushNotificationError)); } }
        public bool CanRegisterPushNotifications { get => canRegisterPushNotifications; set { if (canRegisterPushNotifications == value) return; canRegisterPushNotifications = value; UpdateProperty(nameof(CanRegisterPushNotifications)); } }
        public string PushNotificationDeviceToken { get => pushNotificationDeviceToken; set { if (string.Equals(pushNotificationDeviceToken, value, StringComparison.Ordinal)) return; pushNotificationDeviceToken = value; UpdateProperty(nameof(PushNotificationDeviceToken)); } }
        public ICommand RegisterPushNotificationCommand { get => registerPushNotificationCommand; set { if (Equals(registerPushNotificationCommand, value)) return; registerPushNotificationCommand = value; UpdateProperty(nameof(RegisterPushNotificationCommand)); } }
        #endregion

        #region Constructors
        public UserProfileViewModel()
        {
            applicationContext = new ApplicationContext();
            // Initialise reads the registration state before the command exists, so the
            // ChangeCanExecute call inside it has nothing to refresh on this first pass.
            Initialise();
        }
        #endregion

        #region Methods

        public async Task GetUserProfile()
        {
            // Messages are cleared before the Busy check, so an old error disappears even when the
            // load is skipped.
            ClearMessage();
            // Busy stays true after a registration retry until SetPushNotificationRegistration
            // runs again, so profile loads return early until then.
            if (Busy) return;
            if (IsConnected)
            {
                Busy = true;
                RennoNia.Models.APIResult<RennoNia.Models.User.ProfileModel> apiResult = await applicationContext.userController.GetUserProfile();
                if(apiResult.IsSuccess)
                {
                    Update(apiResult.Model);
                    // Loaded is set only on success, so a failed call leaves it unchanged.
                    Loaded = true;
                }
                else
                {
                    HandleAPIError(apiResult.ScriptException);
                }
                Busy = false;
            }
            else
            {
                // With no connection, Busy is not touched and nothing is loaded.
                SetMessage(Constants.NoNetworkMessage,true);
            }
        }

        public void SetPushNotificationRegistration()
        {
            // Shows the status and error that the login screen's registration step stores in
            // settings. A missing status is shown as "Unknown".
            PushNotificationError = SettingProvider.PushNotificationRegistrationError;
            var status = SettingProvider.PushNotificationRegistrationStatus;
            if(string.IsNullOrEmpty(status))
            {
                status = "Unknown";
            }
            PushNotificationStatus = status;
            // A retry is offered only when the stored status is exactly Failed. Successful,
            // InProgress and Unknown all keep it disabled.
            CanRegisterPushNotifications = status == PushNotificationRegistrationStatus.Failed.ToString();
            // The button reads CanExecute again only when told; a failure that arrives while the page
            // is open would otherwise leave it disabled.
            (RegisterPushNotificationCommand as Command)?.ChangeCanExecute();
            string token = string.Empty;
            // Android and WinUI show the push channel token and iOS shows the device token. Other
            // platforms show an empty string.
            if (DeviceInfo.Current.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                token = SettingProvider.PushChannelToken;
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                token = SettingProvider.IOSDeviceToken;
            }
            PushNotificationDeviceToken = token;
            // This is where Busy, raised by RegisterPushNotifications, is cleared again.
            if(Busy) Busy = false;
        }

        void Initialise()
        {
            SetPushNotificationRegistration();
            RegisterCommands();
        }

        /// <summary>
        /// Only the user fields come from the API. The company comes from settings saved at login,
        /// and the version and device fields come from the platform.
        /// </summary>
        void Update(ProfileModel model)
        {
            UserName = model.UserName;
            EmployeeId = model.EmployeeId;
            EmployeeName = model.EmployeeName;
            AppBuildVersion = RennoNia.Models.Configuration.AppBuildVersion;
            APIVersion = model.APIVersion;
            CompanyCode = DorraNorCore.Providers.SettingProvider.Company;
            ShowAppLeaveRequest = model.ShowAppLeaveRequest;
            AppVersionNumber = Microsoft.Maui.ApplicationModel.VersionTracking.CurrentVersion;
            DeviceManufacturer = Microsoft.Maui.Devices.DeviceInfo.Manufacturer;
            DeviceOSVersion = Microsoft.Maui.Devices.DeviceInfo.VersionString;
            DeviceModel = Microsoft.Maui.Devices.DeviceInfo.Model;
            DeviceName = Microsoft.Maui.Devices.DeviceInfo.Name;
        }
        public void LogOut()
        {
            // Besides clearing the token, the expiry is set one minute in the past, so the stored
            // expiry also reads as passed.
            DateTime expiredDateTime = DateTime.Now.AddMinutes(-1);
            DorraNorCore.Providers.SettingProvider.AccessToken = null;
            DorraNorCore.Providers.SettingProvider.TokenExpiryDateTime = expiredDateTime;
            NavigationService.Login();
        }

        /// <summary>
        /// When offline, nothing happens and no message is shown. When online, Busy is raised and
        /// the platform push service starts registration, without this method waiting for it.
        /// </summary>
        void RegisterPushNotifications()
        {
            if(IsConnected)
            {
                Busy = true;
                DependencyService.Get<IPushNotificationService>().RegisterPushNotifications();
            }
        }

        void RegisterCommands()
        {
            // CanExecute follows CanRegisterPushNotifications and is re-read when
            // SetPushNotificationRegistration calls ChangeCanExecute.
            RegisterPushNotificationCommand = new Command(RegisterPushNotifications, () => CanRegisterPushNotifications);
        }

        #endregion
    }
}
