// Stands in for the platform services that MAUI's Android build installs (Microsoft.Maui.Essentials on
// Android): preferences kept in a file of the data folder, app folders, network state, device and app info,
// location, and the launcher, map, dialer and media picker, which here print what they would open or ask
// for a file path. Set through MAUI's internal setters by reflection, as a platform does.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using HarmonyLib;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace DeviceHost;

sealed class PlatformServices(Phone device) : IPreferences, IFileSystem, IConnectivity, IDeviceInfo, IAppInfo,
    ILauncher, IMap, IPhoneDialer, IMediaPicker, IGeolocation, IGeocoding
{
    public static void Install(Phone device)
    {
        var platform = new PlatformServices(device);
        foreach (var type in new[] { typeof(Preferences), typeof(FileSystem), typeof(Connectivity), typeof(DeviceInfo),
            typeof(AppInfo), typeof(Launcher), typeof(Map), typeof(PhoneDialer), typeof(MediaPicker), typeof(Geolocation), typeof(Geocoding) })
        {
            var setter = type.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Single(m => m.Name is "SetDefault" or "SetCurrent" && m.GetParameters().Length == 1);
            setter.Invoke(null, [platform]);
        }
        var loop = device.Loop;
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, [(Func<bool>)(() => loop.IsUiThread), (Action<Action>)(a => loop.Dispatch(a))]);
        DispatcherProvider.SetCurrent(loop);
        // Android opens a picked file's stream itself; MAUI's plain net10.0 build throws there, so the host patches it in.
        try
        {
            if (!patched) new Harmony("DeviceHost").Patch(typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic),
                prefix: new HarmonyMethod(typeof(PlatformServices).GetMethod(nameof(OpenRead), BindingFlags.Static | BindingFlags.NonPublic)));
            patched = true;
        }
        catch (Exception e) { device.Say($"picked files cannot be read on this machine: {e.Message}"); }
    }

    static bool patched;

    static bool OpenRead(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }

    string Data(string name) => Path.Combine(device.DataFolder, name);

    #region Preferences: a JSON file in the data folder

    readonly object sync = new();

    Dictionary<string, Dictionary<string, JsonElement>> Load() =>
        File.Exists(Data("preferences.json")) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(Data("preferences.json"))) : new();

    void Change(string shared, Action<Dictionary<string, JsonElement>> change)
    {
        lock (sync)
        {
            var all = Load();
            if (!all.TryGetValue(shared ?? "", out var values)) all[shared ?? ""] = values = new();
            change(values);
            File.WriteAllText(Data("preferences.json"), JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    Dictionary<string, JsonElement> Values(string shared)
    {
        lock (sync) return Load().GetValueOrDefault(shared ?? "") ?? new();
    }

    public bool ContainsKey(string key, string sharedName = null) => Values(sharedName).ContainsKey(key);
    public void Remove(string key, string sharedName = null) => Change(sharedName, v => v.Remove(key));
    public void Clear(string sharedName = null) => Change(sharedName, v => v.Clear());
    /// <summary>
    /// Any type that JsonSerializer can handle is stored and read back here, while MAUI's
    /// Preferences accept only a fixed set of simple types and throw NotSupportedException for
    /// others.
    /// </summary>
    public void Set<T>(string key, T value, string sharedName = null) =>
        Change(sharedName, v => { if (value is null) v.Remove(key); else v[key] = JsonSerializer.SerializeToElement(value); });
    public T Get<T>(string key, T defaultValue, string sharedName = null) =>
        Values(sharedName).TryGetValue(key, out var value) ? value.Deserialize<T>() : defaultValue;

    #endregion

    #region FileSystem, Connectivity, DeviceInfo, AppInfo

    public string CacheDirectory => Directory.CreateDirectory(Data("cache")).FullName;
    public string AppDataDirectory => Directory.CreateDirectory(Data("files")).FullName;
    // The package's assets (MauiAsset) ship beside the app's assembly.
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));

    /// <summary>
    /// This always reports Internet over Wi-Fi, and ConnectivityChanged never fires, unlike the
    /// platform, which follows the real network state.
    /// </summary>
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }

    public string Model => "DeviceHost";
    public string Manufacturer => "DeviceHost";
    string IDeviceInfo.Name => Environment.MachineName;
    string IDeviceInfo.VersionString => "14";
    Version IDeviceInfo.Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;

    static Assembly AppAssembly => Microsoft.Maui.Controls.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
    public string PackageName => AppAssembly.GetName().Name;
    string IAppInfo.Name => AppAssembly.GetName().Name;
    string IAppInfo.VersionString => ((IAppInfo)this).Version.ToString(3);
    Version IAppInfo.Version => AppAssembly.GetName().Version;
    public string BuildString => ((IAppInfo)this).Version.Revision.ToString(CultureInfo.InvariantCulture);
    public void ShowSettingsUI() => device.Say("would open the app's settings screen");
    /// <summary>
    /// This is always Light, where MAUI on Android reports the system's dark or light setting.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    #endregion

    #region Launcher, Map, PhoneDialer: print what they would open

    /// <summary>
    /// This is always true, where Android's launcher answers false when no installed app can handle
    /// the URI.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { device.Say($"would open {uri}"); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) { device.Say($"would open file {request.File?.FullPath} ({request.Title})"); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

    public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) => TryOpenAsync(latitude, longitude, options);
    public Task OpenAsync(Placemark placemark, MapLaunchOptions options) => TryOpenAsync(placemark, options);
    public Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options)
    { device.Say(string.Create(CultureInfo.InvariantCulture, $"would open the map at {latitude},{longitude} {options?.Name}")); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options)
    { device.Say($"would open the map at {placemark?.Thoroughfare} {placemark?.Locality} {placemark?.CountryName} {options?.Name}"); return Task.FromResult(true); }

    public bool IsSupported => true;
    // MAUI's dialer refuses a null or blank number.
    public void Open(string number) => device.Say(string.IsNullOrWhiteSpace(number) ? throw new ArgumentNullException(nameof(number)) : $"would dial {number}");

    #endregion

    #region MediaPicker: the user types a file path

    async Task<FileResult> PickFile(string what)
    {
        var path = await device.Ask($"{what}: type a file path (or 'cancel')", null);
        if (string.IsNullOrWhiteSpace(path) || path.Trim() == "cancel") return null;
        return File.Exists(path.Trim()) ? new FileResult(Path.GetFullPath(path.Trim())) : throw new FileNotFoundException("No such file", path);
    }

    async Task<List<FileResult>> PickFiles(string what) => await PickFile(what) is { } file ? [file] : [];

    public bool IsCaptureSupported => true;
    public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => PickFile("pick a photo");
    public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => PickFiles("pick photos");
    public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => PickFile("take a photo");
    public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => PickFile("pick a video");
    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => PickFiles("pick videos");
    public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => PickFile("record a video");

    #endregion

    #region Geolocation (DEVICEHOST_LOCATION="lat,lon"), Geocoding

    public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(CurrentLocation());
    /// <summary>
    /// The request's accuracy and timeout and the token are ignored: the fixed location from
    /// Phone.Location comes back at once, with accuracy 10 and the current time.
    /// </summary>
    public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(CurrentLocation());

    Location CurrentLocation()
    {
        var parts = device.Location.Split(',');
        return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)) { Timestamp = DateTimeOffset.Now, Accuracy = 10 };
    }

    // The app asks for single locations only; it never listens for changes.
    public bool IsListeningForeground => false;
    public bool IsEnabled => true;
    public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }
    public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => throw new NotSupportedException();
    public void StopListeningForeground() { }

    // This device has no geocoder backend (Android's Geocoder needs Google's online service): no addresses found.
    public Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) => Task.FromResult(Enumerable.Empty<Placemark>());
    public Task<IEnumerable<Location>> GetLocationsAsync(string address) => Task.FromResult(Enumerable.Empty<Location>());

    #endregion
}
