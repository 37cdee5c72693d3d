namespace DorraNor
{
    /// <summary>
    /// The app's settings keys, messages and resource names; the date and time formats come from
    /// RennoNia.Models.Constants, which the server shares.
    /// </summary>
    public class Constants : RennoNia.Models.Constants
    {
        #region Preferences keys
        public const string apiUrlKey = "ApiUrl";
        public const string AccessTokenKey = "AccessToken";
        public const string TokenExpiryDateTimeKey = "TokenExpiryDateTime";
        public const string EmployeeIDKey = "EmployeeID";
        public const string CompanyKey = "Company";
        public const string PushNotificationRegistrationStatusKey = "PushNotificationRegistrationStatus";
        public const string PushNotificationRegistrationErrorKey = "PushNotificationRegistrationError";
        public const string NotificationHubInstallationIdKey = "NotificationHubInstallationId";
        public const string PushChannelTokenKey = "PushChannelToken";
        public const string IOSDeviceTokenKey = "IOSDeviceToken";
        public const string DateCultureKey = "DateCulture";
        public const string DisplayTimeFormatKey = "DisplayTimeFormat";
        #endregion

        #region Messages
        public const string NoNetworkMessage = "Network connection required.";
        #endregion

        #region Notifications
        public const string PushNotificationChannelId = "DorraNorNotifications";
        public const string PushNotificationChannelName = "Shift notifications";
        public const string PushNotificationChannelDescription = "Shift offers, changes and messages.";
        #endregion

        public const string EmailRegex = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        /// <summary>
        /// The App.xaml colour that pages use as DynamicResource.
        /// </summary>
        public const string AppThemePrimaryColourKey = "colorPrimary";

        /// <summary>
        /// No licence key is held here.
        /// </summary>
        public const string SyncFusionKey31_x_x = "";
    }
}
