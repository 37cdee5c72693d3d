// Stands in for CommunityToolkit.Maui.Alerts.Toast and Core.ToastDuration: the device host shows the toast's text.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast
    {
        /// <summary>
        /// The device host subscribes to show toasts.
        /// </summary>
        public static event Action<Toast>? Shown;

        public string Text { get; init; } = string.Empty;

        // The phone shows text only, so the duration and text size are not kept.
        public static Toast Make(string message, ToastDuration duration, double textSize) => new() { Text = message };

        public Task Show()
        {
            Shown?.Invoke(this);
            return Task.CompletedTask;
        }
    }
}
