// Stands in for CommunityToolkit.Maui.Alerts.Toast, Core.IToast and Core.ToastDuration.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    public interface IToast
    {
        string Text { get; }
        ToastDuration Duration { get; }
        double TextSize { get; }
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        /// <summary>
        /// The device host subscribes to show toasts; with no subscriber the text goes to the console.
        /// </summary>
        public static event Action<IToast>? Shown;

        public string Text { get; init; } = string.Empty;
        public ToastDuration Duration { get; init; }
        public double TextSize { get; init; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            if (Shown is { } shown)
            {
                shown(this);
            }
            else
            {
                Console.WriteLine($"[toast] {Text}");
            }
            return Task.CompletedTask;
        }
    }
}
