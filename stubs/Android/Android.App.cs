// Stands in for Android.App of Mono.Android: the manifest attributes, Activity, Application, Service, notifications
// (shown as text where the device host sees them), PendingIntent and TimePickerDialog.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using TimePicker = Android.Widget.TimePicker;

namespace Android.App;

#region Manifest attributes

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string? Theme { get; set; }
    public bool MainLauncher { get; set; }
    public ConfigChanges ConfigurationChanges { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ServiceAttribute : Attribute
{
    public bool Exported { get; set; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class IntentFilterAttribute : Attribute
{
    public IntentFilterAttribute(string[] actions)
    {
    }
}

#endregion

#region Components

public class Application : ContextWrapper
{
    static Application? current;

    protected Application(IntPtr javaReference, JniHandleOwnership transfer)
    {
        current = this;
    }

    public static Context? Context => current;

    public virtual void OnCreate()
    {
    }
}

/// <summary>
/// The device host plays Android's part by calling PerformCreate and PerformStart.
/// </summary>
public class Activity : ContextWrapper
{
    public void PerformCreate(Bundle? savedInstanceState) => OnCreate(savedInstanceState);

    public void PerformStart() => OnStart();

    protected virtual void OnCreate(Bundle? savedInstanceState)
    {
    }

    protected virtual void OnStart()
    {
    }

    /// <summary>
    /// Answers at once, as if the user granted every permission.
    /// </summary>
    public void RequestPermissions(string[] permissions, int requestCode) =>
        OnRequestPermissionsResult(requestCode, permissions, permissions.Select(CheckSelfPermission).ToArray());

    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
    {
    }
}

public class Service : ContextWrapper
{
}

#endregion

#region Notifications

public enum NotificationImportance
{
    High = 4
}

public class NotificationChannel
{
    public NotificationChannel(string id, string name, NotificationImportance importance)
    {
    }

    public string? Description { get; set; }
}

public class Notification
{
    public string? ChannelId { get; init; }
    public string? Title { get; init; }
    public string? Text { get; init; }
    public string? BigText { get; init; }

    public override string ToString() => $"{Title}: {BigText ?? Text} (channel {ChannelId})";
}

public class NotificationManager
{
    internal static NotificationManager Instance { get; } = new();

    /// <summary>
    /// The device host subscribes to show posted notifications (id, notification).
    /// </summary>
    public static event Action<int, Notification>? Posted;

    public static NotificationManager FromContext(Context context) => Instance;

    // Channels are not kept: the app creates its channel only when OperatingSystem.IsAndroidVersionAtLeast(26),
    // which is false off Android, so Notify does not check them.
    public void CreateNotificationChannel(NotificationChannel channel)
    {
    }

    public void Notify(int id, Notification notification) => Posted?.Invoke(id, notification);
}

[Flags]
public enum PendingIntentFlags
{
    Mutable = 0x02000000,
    OneShot = 0x40000000
}

// The device host opens no notification, so the intent is not kept.
public sealed class PendingIntent
{
    public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new();
}

#endregion

#region TimePickerDialog

/// <summary>
/// The app's interval dialog derives from it; only MAUI's Android build creates one (ExtendedTimePickerHandler).
/// </summary>
public class TimePickerDialog
{
    public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView)
    {
    }

    public virtual void OnTimeChanged(TimePicker view, int hourOfDay, int minute)
    {
    }

    public class TimeSetEventArgs : EventArgs
    {
        public TimeSetEventArgs(int hourOfDay, int minute)
        {
            HourOfDay = hourOfDay;
            Minute = minute;
        }

        public int HourOfDay { get; }
        public int Minute { get; }
    }
}

#endregion
