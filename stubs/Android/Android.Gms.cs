// Stands in for Google Play Services (Xamarin.GooglePlayServices.*): Android.Gms.Tasks.Task, its awaiter in
// Android.Gms.Extensions, and Android.Gms.Common's GoogleApiAvailability and ConnectionResult.
using System.Runtime.CompilerServices;

namespace Android.Gms.Tasks
{
    public sealed class Task
    {
        Task(System.Threading.Tasks.Task<object?> inner) => Inner = inner;

        internal System.Threading.Tasks.Task<object?> Inner { get; }

        internal static Task FromResult(object? result) => new(System.Threading.Tasks.Task.FromResult(result));
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<object?> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Inner.GetAwaiter();
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int ServiceInvalid = 9;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new();

        /// <summary>
        /// What the device answers for Play Services; set another ConnectionResult code to stop them (the tests do).
        /// </summary>
        public int Availability { get; set; } = ConnectionResult.Success;

        public int IsGooglePlayServicesAvailable(Android.Content.Context context) => Availability;

        public bool IsUserResolvableError(int errorCode) => errorCode is ConnectionResult.ServiceMissing or ConnectionResult.ServiceVersionUpdateRequired
            or ConnectionResult.ServiceDisabled or ConnectionResult.ServiceInvalid;

        public string GetErrorString(int errorCode) => errorCode switch
        {
            ConnectionResult.Success => "SUCCESS",
            ConnectionResult.ServiceMissing => "SERVICE_MISSING",
            ConnectionResult.ServiceVersionUpdateRequired => "SERVICE_VERSION_UPDATE_REQUIRED",
            ConnectionResult.ServiceDisabled => "SERVICE_DISABLED",
            ConnectionResult.ServiceInvalid => "SERVICE_INVALID",
            _ => $"UNKNOWN_ERROR_CODE({errorCode})"
        };
    }
}

namespace Android.Gms.Common.Apis
{
    // Imported by the app without using any member.
    internal static class NamespaceMarker
    {
    }
}
