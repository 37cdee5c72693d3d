using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Storage;

namespace DorraNor.Services
{
    public class AlertService
    {
        /// <summary>
        /// Show an alert.
        /// </summary>
        public static async Task Alert(string title, string message, string cancelTitle)
        {
            // Needs Shell.Current, so it only works once the main Shell page is showing.
            await Shell.Current.DisplayAlert(title, message, cancelTitle);
        }

        /// <summary>
        /// Show a  confirmation message.
        /// </summary>
        public static async Task<bool> Confirm(string title, string message, string acceptTitle, string cancelTitle)
        {
            // Returns true when the accept button is tapped and false for cancel.
            return await Shell.Current.DisplayAlert(title, message, acceptTitle, cancelTitle);
        }

        /// <summary>
        /// Show a toast
        /// </summary>
        public static async Task ShowToast(string message)
        {
            // Every toast shows the caller's message with a short duration and 14-point font.
            const ToastDuration duration = ToastDuration.Short;
            const double fontSize = 14;

            var toast = Toast.Make(message, duration, fontSize);
            await toast.Show();
        }
    }
}
