/*
 * Starts the app by registering the Syncfusion license, loading the XAML resources and forcing the
 * light theme, then picks the first page from the stored token expiry: Login when it is missing or
 * has passed, AppSetup otherwise. The static hooks store the push-notification registration
 * outcome in SettingProvider and broadcast messages through WeakReferenceMessenger. A fresh
 * install is detected by the absence of a stored employee ID.
 */
using System;


using DorraNorCore.Messages;
using DorraNorCore.Providers;

using RennoNia.Models.Enums;
using DorraNor.Pages;

using Syncfusion.Licensing;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using NodaTime;
using CommunityToolkit.Mvvm.Messaging;

namespace DorraNor
{
    public partial class App : Application
    {
        #region Constructor

        public App()
        {
            // Registered before InitializeComponent so the license is in place before any
            // Syncfusion control declared in XAML is created.
            SyncfusionLicenseProvider.RegisterLicense(Constants.SyncFusionKey31_x_x);

            InitializeComponent();

            Application.Current.UserAppTheme = AppTheme.Light; // Sets the app's theme to light theme
        }

        #endregion

        #region Methods

        public static void OnPushNotificationRegistrationDone(string error)
        {
            // A null or empty error counts as success; the status is stored as the enum member's
            // name string.
            SettingProvider.PushNotificationRegistrationStatus = string.IsNullOrEmpty(error) ? PushNotificationRegistrationStatus.Successful.ToString() : PushNotificationRegistrationStatus.Failed.ToString();
            SettingProvider.PushNotificationRegistrationError = error;

            WeakReferenceMessenger.Default.Send(new PushNotificationRegistrationCompletedMessage(error));
        }

        public static void OnForegroundPushNotificationReceived()
        {
            // Carries no payload; subscribers only need the signal.
            WeakReferenceMessenger.Default.Send(new ForegroundPushNotificationReceivedMessage(string.Empty));
        }

        public static bool IsFreshInstall()
        {
            // Checks key presence only, so a stored empty value still counts as installed.
            return !SettingProvider.ContainsKey(Constants.EmployeeIDKey);
        }

        #endregion

        #region Application lifecycle

        protected override void OnStart()
        {
        }
        protected override void OnSleep()
        {
        }
        protected override void OnResume()
        {
        }

        protected override Window CreateWindow(IActivationState? activationState)
        {
            bool isLoginRequired = false;
            // A missing expiry key means no token was ever saved, so login is required.
            if (SettingProvider.ContainsKey(Constants.TokenExpiryDateTimeKey))
            {
                var now = DateTime.Now;
                var expiredDate = SettingProvider.TokenExpiryDateTime;
                // Expiry is compared with local time and equality counts as expired, e.g. expiry
                // 10:00 and now 10:00 opens Login.
                if (now >= expiredDate)
                {
                    isLoginRequired = true;
                }
            }
            else
            {
                isLoginRequired = true;
            }

            if(isLoginRequired)
            {
                return new Window(new Login());
            }
            else
            {
                return new Window(new AppSetup());
            }
        }

        #endregion
    }
}
