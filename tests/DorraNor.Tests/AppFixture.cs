using ApiServer;
using DeviceHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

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

    /// <summary>Runs the phone's typed commands in order.</summary>
    public async Task Do(params string[] commands)
    {
        foreach (var command in commands)
            await Phone.Execute(command);
    }

    /// <summary>Taps the first usable element whose screen line holds text.</summary>
    public Task Tap(string text) => Phone.Execute($"tap {Phone.Find(text)}");
}
