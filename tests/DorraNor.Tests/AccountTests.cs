using Android.Gms.Common;
using DorraNor.ViewModels.Shift;
using DorraNorCore.Providers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DorraNor.Tests;

/// <summary>Start, log in, app setup, profile and log out, as the host runs MainApplication and MauiProgram.</summary>
[Collection("App")]
public class AccountTests(AppFixture app)
{
    [Fact]
    public async Task AFreshInstallOpensLoginAndAStoredTokenOpensTheShell()
    {
        // Start() without keepData gives the app a new temporary data folder, so this is a fresh
        // install with nothing stored.
        var phone = await app.Start();
        Assert.StartsWith("== Login ==", phone.Screen);

        await app.Do("type 1 jsmith", "type 2 field123", "type 3 demo", "tap 4");
        // keepData reuses the previous phone's DataFolder, so the second start sees what the login
        // stored.
        phone = await app.Start(keepData: true);
        Assert.StartsWith("== Shifts ==", phone.Screen);
    }

    [Fact]
    public async Task LogInRegistersPushAndOpensTheShellInTheCompanysColourWithTheItemsItsSetupTurnsOn()
    {
        var phone = await app.LogIn();

        Assert.StartsWith("== Shifts ==", phone.Screen);
        Assert.Contains("flyout: Shifts | Messages | Non-Shift Checklists | Past Shifts", phone.Screen);
        // The theme colour is read through the phone's Loop.Run, not straight from the test
        // thread.
        Assert.Equal(Color.FromArgb("#1565C0"), await phone.Loop.Run(() => Application.Current.Resources[Constants.AppThemePrimaryColourKey]));
        // The Store keys push installations by the app's installation id; the channel must be the
        // token the app holds, tagged with the one tag "demo-1".
        var installation = app.Store.Installations[SettingProvider.NotificationHubInstallationId];
        Assert.Equal(SettingProvider.PushChannelToken, (string)installation["PushChannel"]);
        Assert.Equal(["demo-1"], installation["Tags"].Select(t => (string)t));
    }

    [Fact]
    public async Task AFlyoutItemTheSetupTurnsOffIsHidden()
    {
        // Keep copies the Companies data now, and disposing it puts that copy back at the end of
        // the test, because every test shares the server.
        using var kept = app.Keep("Companies");
        // Change runs the edit while holding the Store's lock.
        app.Change(() => app.Store.Data["Companies"][0]["AppSetup"]["PastShifts"] = false);
        var phone = await app.LogIn();
        Assert.Contains("flyout: Shifts | Messages | Non-Shift Checklists | Work Time History", phone.Screen);
    }

    [Fact]
    public async Task LogInRefusesEmptyFieldsAnUnknownCompanyAndAWrongPassword()
    {
        var phone = await app.Start();
        // All three fields are still empty, so each gets its own required message.
        await app.Do("tap 4");
        Assert.Contains("Username is required.", phone.Screen);
        Assert.Contains("Password is required.", phone.Screen);
        Assert.Contains("Company is required.", phone.Screen);

        // An unknown company is reported, and the required messages from the first attempt are
        // gone.
        await app.Do("type 1 jsmith", "type 2 field123", "type 3 nowhere", "tap 4");
        Assert.Contains("Invalid Company.", phone.Screen);
        Assert.DoesNotContain("is required.", phone.Screen);

        // Only the password and company are typed again; the username field still holds jsmith.
        await app.Do("type 2 wrong", "type 3 demo", "tap 4");
        Assert.Contains("The user name or password is incorrect.", phone.Screen);
        Assert.StartsWith("== Login ==", phone.Screen);
    }

    [Fact]
    public async Task ProfileShowsTheEmployeeTheAppVersionAndPushRegistration()
    {
        var phone = await app.LogIn();
        await app.Do("open Profile");

        // Screen lines are joined with '\n', so each label is followed by its value on the next
        // line.
        Assert.Contains("jsmith\nEmployee Id\n1\nEmployee Name\nJohn Smith\nCompany Code\ndemo\nApp Version\n1.0.0\n", phone.Screen);
        Assert.Contains("Push Notification Registration Status\nSuccessful\n", phone.Screen);
    }

    [Fact]
    public async Task LogOutReturnsToLoginAndTheNextStartOpensLogin()
    {
        var phone = await app.LogIn();
        await app.Do("open Profile");
        await app.Tap("Log Out");
        await app.Do("answer Log Out");
        Assert.StartsWith("== Login ==", phone.Screen);

        phone = await app.Start(keepData: true);
        Assert.StartsWith("== Login ==", phone.Screen);
    }

    [Fact]
    public async Task ACallTheServerAnswers401SendsTheUserToLogin()
    {
        var phone = await app.LogIn();
        // Clearing the server's tokens makes the token the app holds unknown, so its next server
        // call is refused.
        lock (app.Store) app.Store.Tokens.Clear();
        await app.Do("open Profile");
        Assert.StartsWith("== Login ==", phone.Screen);
    }

    [Fact]
    public async Task ARefusedAppSetupShowsItsErrorThenTheShellWhose401LeadsToLogin()
    {
        await app.LogIn();
        lock (app.Store) app.Store.Tokens.Clear();
        // A kept-data start with the token cleared hits the refused app setup before the Shell
        // opens; the alert is still waiting as phone.Pending.
        var phone = await app.Start(keepData: true);
        Assert.StartsWith("ALERT App Setup Error", phone.Pending?.Text);

        await app.Do("answer OK");
        Assert.StartsWith("== Login ==", phone.Screen);
    }
}

/// <summary>Push messages and device tokens as Firebase hands them to the app's messaging service.</summary>
[Collection("App")]
public class PushTests(AppFixture app)
{
    [Fact]
    public async Task AMessageIsShownThroughTheAppsChannelAndReloadsTheShifts()
    {
        var phone = await app.LogIn();
        // The collection and its first item are captured before the push, so a new object at index
        // 0 afterwards shows that the list was reloaded rather than left as it was.
        var shifts = ((EmployeeShiftsViewModel)phone.CurrentPage.BindingContext).Shifts;
        var before = shifts[0];

        await app.Do("push Your shift has changed");

        // phone.Said collects what the device reports; the notification must name the app's
        // channel.
        Assert.Contains(phone.Said, s => s.EndsWith("QUADEZO Notification: Your shift has changed (channel DorraNorNotifications)"));
        Assert.NotSame(before, shifts[0]);
    }

    [Fact]
    public async Task ANewTokenRegistersTheDeviceAgain()
    {
        var phone = await app.LogIn();
        // Profile is opened first so that the screen shows the new push id once the "token"
        // command delivers it.
        await app.Do("open Profile", "token rotated-token");

        var installation = app.Store.Installations[SettingProvider.NotificationHubInstallationId];
        Assert.Equal("rotated-token", (string)installation["PushChannel"]);
        Assert.Equal(["demo-1"], installation["Tags"].Select(t => (string)t));
        Assert.Contains("Push Notification Registration Status\nSuccessful\nPush Notification Id\nrotated-token\n", phone.Screen);
    }

    [Fact]
    public async Task AFailedRegistrationIsRecordedAndProfileRegistersAgain()
    {
        var phone = await app.LogIn();
        await app.Do("open Profile");
        // The availability is static and shared by every test, so the finally block sets it back
        // to Success even when the command throws.
        GoogleApiAvailability.Instance.Availability = ConnectionResult.ServiceMissing;
        try { await app.Do("token refused-token"); }
        finally { GoogleApiAvailability.Instance.Availability = ConnectionResult.Success; }

        Assert.Contains("Status\nFailed\n", phone.Screen);
        Assert.Contains("Registration Error\nSERVICE_MISSING\n", phone.Screen);
        Assert.Equal("SERVICE_MISSING", SettingProvider.PushNotificationRegistrationError);
        var installation = app.Store.Installations[SettingProvider.NotificationHubInstallationId];
        // The failed registration must leave the server's installation on the earlier token.
        Assert.NotEqual("refused-token", (string)installation["PushChannel"]);

        // Registering again from Profile succeeds and puts the server back on the app's own token.
        await app.Tap("Register Push Notifications");
        Assert.Contains("Status\nSuccessful\n", phone.Screen);
        Assert.Equal(SettingProvider.PushChannelToken, (string)app.Store.Installations[SettingProvider.NotificationHubInstallationId]["PushChannel"]);
    }
}
