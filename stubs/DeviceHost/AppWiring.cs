// Stands in for Android starting the app: it creates the app's Application (VelreTec.MainApplication, whose
// OnCreate builds MauiProgram.CreateMauiApp()), runs MainActivity's OnCreate/OnStart, and plays Firebase,
// which hands the app a device token (OnNewToken) and delivers push messages (OnMessageReceived).
// ==== WIRING: the one place that touches the app. Until VelreTec compiles it finds the app's types by name. ====
using System.Reflection;

namespace DeviceHost;

static class AppWiring
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static object activity, messagingService;
    static bool started; // false when the phone runs another MauiApp (Phone.Start's createApp)

    static Type AppType(string name) => Type.GetType(name + ", VelreTec")
        ?? throw new InvalidOperationException($"{name} not found: DeviceHost must reference src/VelreTec/VelreTec.csproj");

    static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);

    /// <summary>A new start: a new app process.</summary>
    public static void Reset() => (activity, messagingService, started) = (null, null, false);

    /// <summary>Android creates the Application named in the manifest through its handle constructor, then calls OnCreate.</summary>
    public static IPlatformApplication CreateApplication()
    {
        var type = AppType("VelreTec.MainApplication");
        var ctor = type.GetConstructors().First(c => c.GetParameters().Length == 2);
        var application = ctor.Invoke([IntPtr.Zero, Enum.ToObject(ctor.GetParameters()[1].ParameterType, 0)]);
        Call(application, "OnCreate");
        started = true;
        return IPlatformApplication.Current ?? (IPlatformApplication)application;
    }

    /// <summary>Runs a lifecycle step (OnCreate with no saved state, OnStart) of the launcher activity, MainActivity.</summary>
    public static void Activity(string step)
    {
        if (!started) return;
        activity ??= Activator.CreateInstance(AppType("VelreTec.MainActivity"));
        if (step == "OnCreate") Call(activity, step, [null]); else Call(activity, step);
    }

    static object MessagingService() => messagingService ??= Activator.CreateInstance(AppType("DorraNor.Notifications.FirebaseNotificationMessagingService"));

    /// <summary>Firebase makes a token on the first start of an install (kept in the data folder) and hands it to the app.</summary>
    public static void FirstToken(Phone device)
    {
        if (!started) return;
        var file = Path.Combine(device.DataFolder, "firebase-token");
        if (!File.Exists(file)) NewToken(device, Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant());
    }

    /// <summary>Firebase rotates the device token: OnNewToken on the messaging service.</summary>
    public static void NewToken(Phone device, string token)
    {
        File.WriteAllText(Path.Combine(device.DataFolder, "firebase-token"), token);
        Call(MessagingService(), "OnNewToken", token);
    }

    /// <summary>Firebase delivers a notification message: OnMessageReceived with a RemoteMessage whose notification body is the text.</summary>
    public static void Push(string text)
    {
        var messageType = AppType("DorraNor.Notifications.FirebaseNotificationMessagingService").BaseType!.Assembly.GetType("Firebase.Messaging.RemoteMessage")!;
        var message = Activator.CreateInstance(messageType, text); // the Firebase stand-in's RemoteMessage(string body)
        Call(MessagingService(), "OnMessageReceived", message);
    }
}
