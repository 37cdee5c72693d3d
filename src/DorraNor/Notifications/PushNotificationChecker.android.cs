/*
 * Asks Google Play services whether they are available. The result is an empty string when they
 * are, and an error message when they are not.
 */
using Android.Gms.Common;
using Android.Gms.Common.Apis;

namespace DorraNor.Notifications
{
    internal class PushNotificationChecker : IPushNotificationChecker
    {
        public string CheckPushNotificationSupport()
        {
            string pushNotificationErrorMessage = string.Empty;

            int playServicesAvailability = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(global::Android.App.Application.Context);

            if (playServicesAvailability != ConnectionResult.Success)
            {
                // When the user can fix the problem, Play services supply their own error text for
                // the code. Other codes get a fixed message.
                if (GoogleApiAvailability.Instance.IsUserResolvableError(playServicesAvailability))
                {
                    pushNotificationErrorMessage = GoogleApiAvailability.Instance.GetErrorString(playServicesAvailability);
                }
                else
                {
                    pushNotificationErrorMessage = "This device is not supported";
                }
            }

            return pushNotificationErrorMessage;
        }
    }
}
