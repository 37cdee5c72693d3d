// Stands in for Android.Content (Context, ContextWrapper, Intent, ActivityFlags) and Android.Content.PM
// (Permission, ConfigChanges) of Mono.Android.
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";

        public virtual object? GetSystemService(string name) => name == NotificationService ? Android.App.NotificationManager.Instance : null;

        /// <summary>
        /// The device host grants every permission.
        /// </summary>
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;
    }

    public class ContextWrapper : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        SingleTop = 0x20000000
    }

    // The device host opens no notification, so what the intent would start is not kept.
    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
        }

        public Intent AddFlags(ActivityFlags flags) => this;
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000
    }
}
