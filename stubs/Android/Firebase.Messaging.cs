// Stands in for Firebase.Messaging (Xamarin.Firebase.Messaging): FirebaseMessaging's token, FirebaseMessagingService and
// RemoteMessage. The device host plays the Firebase servers through FirebaseMessaging.Instance.SetToken / Deliver.
using System.Reflection;
using System.Security.Cryptography;

namespace Firebase.Messaging;

public class FirebaseMessagingService : Android.App.Service
{
    public virtual void OnNewToken(string token)
    {
    }

    public virtual void OnMessageReceived(RemoteMessage message)
    {
    }
}

/// <summary>
/// A notification message with its body; the device host delivers no title or data.
/// </summary>
public class RemoteMessage
{
    readonly Notification notification;

    public RemoteMessage(string body) => notification = new Notification(body);

    public Notification GetNotification() => notification;

    public class Notification
    {
        internal Notification(string body) => Body = body;

        public string Body { get; }
    }
}

public class FirebaseMessaging
{
    FirebaseMessagingService? service;

    // The device's current token; null after DeleteToken until GetToken makes a new one.
    string? token;

    public static FirebaseMessaging Instance { get; } = new();

    /// <summary>
    /// The app's messaging service, created on first use from the class the app marks [Service], as Android
    /// creates it from the manifest.
    /// </summary>
    FirebaseMessagingService Service => service ??= (FirebaseMessagingService)Activator.CreateInstance(
        AppDomain.CurrentDomain.GetAssemblies()
            .Where(assembly => assembly.GetReferencedAssemblies().Any(name => name.Name == "Mono.Android")).SelectMany(assembly => assembly.GetTypes())
            .First(type => type.IsSubclassOf(typeof(FirebaseMessagingService)) && type.GetCustomAttribute<Android.App.ServiceAttribute>() is not null))!;

    public Android.Gms.Tasks.Task DeleteToken()
    {
        token = null;
        return Android.Gms.Tasks.Task.FromResult(null);
    }

    // A device without a token gets a new one, and the app's service hears of it through OnNewToken.
    public Android.Gms.Tasks.Task GetToken()
    {
        if (token is null)
        {
            SetToken($"{RandomToken(11)}:APA91b{RandomToken(134)}");
        }
        return Android.Gms.Tasks.Task.FromResult(token);
    }

    /// <summary>
    /// Hands the app a new token, as Firebase does on a token rotation.
    /// </summary>
    public void SetToken(string token)
    {
        this.token = token;
        Service.OnNewToken(token);
    }

    /// <summary>
    /// Delivers a push message to the app's service.
    /// </summary>
    public void Deliver(RemoteMessage message) => Service.OnMessageReceived(message);

    static string RandomToken(int length) =>
        Convert.ToBase64String(RandomNumberGenerator.GetBytes(length)).Replace('+', '-').Replace('/', '_')[..length];
}
