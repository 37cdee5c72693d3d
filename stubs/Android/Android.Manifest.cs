// Stands in for Android.Manifest.Permission (Mono.Android).
namespace Android;

public static class Manifest
{
    public static class Permission
    {
        public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
    }
}
