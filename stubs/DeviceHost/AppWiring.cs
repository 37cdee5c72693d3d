// Stands in for Android starting the app: it creates the app's Application (VelreTec.MainApplication, whose
// OnCreate builds MauiProgram.CreateMauiApp()), runs MainActivity's OnCreate/OnStart, and plays Firebase,
// which hands the app a device token (OnNewToken) and delivers push messages (OnMessageReceived). The
// notifications and toasts the app posts are shown on the phone.
using Android.App;
using Android.Runtime;
using Firebase.Messaging;

namespace DeviceHost;

static class AppWiring
{
    static VelreTec.MainActivity activity;
    static Phone phone;

    /// <summary>A new start, a new app process: Android creates the Application named in the manifest through its
    /// handle constructor, then calls OnCreate.</summary>
    public static IPlatformApplication CreateApplication(Phone device)
    {
        if (phone == null)
        {
            NotificationManager.Posted += (id, notification) => phone.Say($"notification {id}: {notification}");
            CommunityToolkit.Maui.Alerts.Toast.Shown += toast => phone.Say($"toast: {toast.Text}");
        }
        (phone, activity) = (device, null);
        var application = new VelreTec.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        application.OnCreate();
        return application;
    }

    /// <summary>Runs a lifecycle step (OnCreate with no saved state, OnStart) of the launcher activity, MainActivity.</summary>
    public static void Activity(string step)
    {
        activity ??= new VelreTec.MainActivity();
        if (step == "OnCreate") activity.PerformCreate(null); else activity.PerformStart();
    }

    /// <summary>Firebase makes a token on the first start of an install (kept in the data folder) and hands it to the app.</summary>
    public static void FirstToken(Phone device)
    {
        var file = Path.Combine(device.DataFolder, "firebase-token");
        if (!File.Exists(file)) NewToken(device, Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant());
    }

    /// <summary>Firebase rotates the device token: OnNewToken on the messaging service.</summary>
    public static void NewToken(Phone device, string token)
    {
        File.WriteAllText(Path.Combine(device.DataFolder, "firebase-token"), token);
        FirebaseMessaging.Instance.SetToken(token);
    }

    /// <summary>Firebase delivers a notification message: OnMessageReceived with the text as the notification body.</summary>
    public static void Push(string text) => FirebaseMessaging.Instance.Deliver(new RemoteMessage(text));
}
