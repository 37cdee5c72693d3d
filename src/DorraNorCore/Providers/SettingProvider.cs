using System;
using Microsoft.Maui.Storage;

namespace DorraNorCore.Providers
{
    /// <summary>
    /// Typed wrappers over MAUI Preferences for settings kept on the device.
    /// </summary>
    public static class SettingProvider
    {
        public static string PushNotificationRegistrationStatus
        {
            // Null when not yet stored, so callers can tell "never registered" apart from a stored
            // value.
            get => Preferences.Get(DorraNor.Constants.PushNotificationRegistrationStatusKey, null);
            set => Preferences.Set(DorraNor.Constants.PushNotificationRegistrationStatusKey, value);
        }

        public static string PushNotificationRegistrationError
        {
            // Empty string when nothing is stored.
            get => Preferences.Get(DorraNor.Constants.PushNotificationRegistrationErrorKey, string.Empty);
            set => Preferences.Set(DorraNor.Constants.PushNotificationRegistrationErrorKey, value);
        }

        /// <summary>
        /// Token expiry in UTC; if nothing is stored it reads as now, so the token counts as
        /// expired.
        /// </summary>
        public static DateTime TokenExpiryDateTime
        {
            get
            {
                // Reading as DateTime throws when the key holds another type, such as a long of
                // ticks.
                try
                {
                    return Preferences.Get(DorraNor.Constants.TokenExpiryDateTimeKey, DateTime.UtcNow);
                }
                catch
                {
                    // Second attempt reads the same key as a long of UTC ticks.
                    try
                    {
                        // Use a UTC ticksvalue instead of a DateTime so the iOS app will work regardless of the device time zone setting
                        // previously the DateTime value was being stored and retrieved in the device local time zone
                        // therefore trying to interrogate the value would fail if the device time zone had been changed
                        // to a different time zone to our server

                        long ticks = Preferences.Get(DorraNor.Constants.TokenExpiryDateTimeKey, DateTime.UtcNow.Ticks);
                        // Negative ticks are made positive so DateTime can take them;
                        // Math.Abs(long.MinValue) throws and lands in the catch below.
                        if (ticks < 0)
                        {
                            // It's possible to get a negative number due to different overflow behaviour between the webapp and the iOS app
                            // just set the dat as UTC (should be close enough to fix the error we're trying to resolve)
                            ticks = Math.Abs(ticks);
                        }

                        // Ticks above DateTime.MaxValue.Ticks also throw here and fall back to
                        // now.
                        return new DateTime(ticks, DateTimeKind.Utc);
                    }
                    catch
                    {
                        // If both reads fail, treat the token as expiring now.
                        return DateTime.UtcNow;
                    }
                }
            }
            // Stores a DateTime, so the next read takes the first path.
            set => Preferences.Set(DorraNor.Constants.TokenExpiryDateTimeKey, value);
        }

        public static string AccessToken
        {
            // Empty string when no token is stored.
            get => Preferences.Get(DorraNor.Constants.AccessTokenKey, string.Empty);
            set => Preferences.Set(DorraNor.Constants.AccessTokenKey, value);
        }

        public static string ApiUrl
        {
            // Empty until a server address is stored.
            get => Preferences.Get(DorraNor.Constants.apiUrlKey, string.Empty);
            set => Preferences.Set(DorraNor.Constants.apiUrlKey, value);
        }
        
        /// <summary>
        /// Kept as text; callers parse it where needed.
        /// </summary>
        public static string EmployeeID

        {
            get => Preferences.Get(DorraNor.Constants.EmployeeIDKey, string.Empty);
            set => Preferences.Set(DorraNor.Constants.EmployeeIDKey, value);
        }

        public static string Company
        {
            get => Preferences.Get(DorraNor.Constants.CompanyKey, string.Empty);
            set => Preferences.Set(DorraNor.Constants.CompanyKey, value);
        }
        
        public static string NotificationHubInstallationId
        {
            // These three push settings return null when missing, unlike the empty-string defaults
            // above.
            get => Preferences.Get(DorraNor.Constants.NotificationHubInstallationIdKey, null);
            set => Preferences.Set(DorraNor.Constants.NotificationHubInstallationIdKey, value);
        }

        public static string PushChannelToken
        {
            get => Preferences.Get(DorraNor.Constants.PushChannelTokenKey, null);
            set => Preferences.Set(DorraNor.Constants.PushChannelTokenKey, value);
        }

        public static string IOSDeviceToken
        {
            get => Preferences.Get(DorraNor.Constants.IOSDeviceTokenKey, null);
            set => Preferences.Set(DorraNor.Constants.IOSDeviceTokenKey, value);
        }

        /// <summary>
        /// Lets callers tell a missing key from a stored value, which the defaults hide.
        /// </summary>
        public static bool ContainsKey(string key)
        {
            return Preferences.ContainsKey(key);
        }

    }
}
