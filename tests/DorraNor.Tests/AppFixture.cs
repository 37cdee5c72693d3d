using ApiServer;
using DeviceHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace DorraNor.Tests;

/// <summary>
/// The tests that run the app share one phone and one in-process server stand-in, so they run one at a time.
/// </summary>
[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture> { }

/// <summary>
/// The server stand-in on a free loopback port with a fresh copy of its data, and the device stand-in
/// running the app against it, as its users run it.
/// </summary>
public sealed class AppFixture : IAsyncLifetime
{
    WebApplication server;

    public string ServerUrl { get; private set; }
    public Store Store { get; private set; }
    public Phone Phone { get; private set; }

    public async Task InitializeAsync()
    {
        // The data is relative to today: a run that would cross midnight starts after it instead.
        var untilMidnight = DateTime.Today.AddDays(1) - DateTime.Now;
        if (untilMidnight < TimeSpan.FromMinutes(10))
            await Task.Delay(untilMidnight + TimeSpan.FromSeconds(1));
        server = Server.Create(["--urls", "http://127.0.0.1:0"]);
        await server.StartAsync();
        ServerUrl = server.Urls.First();
        Store = server.Services.GetRequiredService<Store>();
        RennoNia.Models.Configuration.baseUrl = ServerUrl;
    }

    public async Task DisposeAsync() => await server.DisposeAsync();

    /// <summary>Starts the app again; a fresh install unless keepData, when it sees what the last start stored.</summary>
    public async Task<Phone> Start(bool keepData = false)
    {
        var folder = keepData && Phone != null ? Phone.DataFolder : Path.Combine(Path.GetTempPath(), "dorranor-tests", Guid.NewGuid().ToString("N"));
        // The last start's pages end with it: none of them may still answer the app's messages.
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset();
        Phone = await Phone.Start(folder);
        Phone.Output = null;
        return Phone;
    }

    /// <summary>A fresh install that logs in on the Login page; ends on the Shell's Shifts page.</summary>
    public async Task<Phone> LogIn(string user = "jsmith", string password = "field123", string company = "demo")
    {
        await Start();
        await Do($"type 1 {user}", $"type 2 {password}", $"type 3 {company}", "tap 4");
        return Phone;
    }

    public async Task Do(params string[] commands)
    {
        foreach (var command in commands)
            await Phone.Execute(command);
    }

    /// <summary>Taps the first usable element whose screen line holds text.</summary>
    public Task Tap(string text) => Phone.Execute($"tap {Phone.Find(text)}");

    /// <summary>The number of the nth usable element holding text below the line holding row.</summary>
    public int Below(string row, string text, int nth = 0)
    {
        var screen = Phone.Screen;
        var at = screen.IndexOf(row, StringComparison.Ordinal);
        Assert.True(at >= 0, $"'{row}' is not on the screen:\n{screen}");
        return screen[at..].Split('\n').Select(l => l.Trim().Split(". ", 2))
            .Where(p => p.Length == 2 && int.TryParse(p[0], out _) && p[1].Contains(text)).Select(p => int.Parse(p[0])).ElementAt(nth);
    }

    public void Change(Action change) { lock (Store) change(); }

    /// <summary>Puts the server's data back as it is now when the test ends: the server is shared by all tests.</summary>
    public IDisposable Keep(params string[] keys)
    {
        JToken[] copies;
        lock (Store) copies = keys.Select(k => Store.Data[k].DeepClone()).ToArray();
        return new Undo(() => Change(() => { for (int i = 0; i < keys.Length; i++) Store.Data[keys[i]] = copies[i]; }));
    }

    sealed class Undo(Action undo) : IDisposable { public void Dispose() => undo(); }
}
