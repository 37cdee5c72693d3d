/*
 * Drives the app as jsmith through leave requests, work time history, the document wallet, general
 * documents, messages and weekly availability. Each test first calls app.LogIn and then sends
 * screen commands through app.Do and app.Tap. It checks both the text in app.Phone.Screen and the
 * rows in app.Store, which the app reads and writes. Tests that change store data wrap the change
 * in app.Change and open an app.Keep scope for that list; the scope is disposed when the test
 * ends. Some checks read the page's view model through CurrentPage.BindingContext.
 */
using CommunityToolkit.Maui.Storage;
using DorraNor.Pages.Core;
using DorraNor.ViewModels.GeneralDocuments;
using Newtonsoft.Json.Linq;
using VelreTec.ViewModels.Employee.Availability;

namespace DorraNor.Tests;

/// <summary>
/// Issue 11: leave requests, work time history, the document wallet and the general documents, run from the
/// flyout as jsmith; then the rules they rest on.
/// </summary>
[Collection("App")]
public class EmployeeLeaveAndDocumentTests(AppFixture app)
{
    /// <summary>
    /// Turns an offset from today into yyyy-MM-dd text, which the pickers take. Day(200) is 200
    /// days ahead and Day(-3) is three days back.
    /// </summary>
    static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

    /// <summary>
    /// Re-read on every use, so each count or search sees the store as it is at that moment rather
    /// than a snapshot.
    /// </summary>
    IEnumerable<JObject> Leaves => app.Store.List("EmployeeLeaves").Children<JObject>();

    string Screen => app.Phone.Screen;

    /// <summary>Picks the action of a document's sheet: its button is the line after the document's row.</summary>
    async Task DocumentAction(string document, string action) =>
        await app.Do($"tap {app.Phone.Find(document) + 1}", $"answer {action}");

    /// <summary>
    /// Both downloads of a name land in the same file, so a later download replaces the bytes an
    /// earlier one wrote.
    /// </summary>
    byte[] Saved(string name) => File.ReadAllBytes(Path.Combine(FileSaver.Folder, name));

    [Fact]
    public async Task LeaveRequestIsAddedEditedAndDeleted()
    {
        await app.LogIn();
        await app.Do("open Leave Requests");
        await app.Tap("New Leave Request");
        await app.Do("pick 1 Personal", "pick 2 Day Shift", $"pick 3 {Day(200)}", $"pick 5 {Day(201)}", "type 7 Dentist");
        await app.Tap("Save");
        await app.Do("answer Yes");

        // Assert.Single also fails on a second "Dentist" row, so this catches a save that ran
        // twice.
        var leave = Assert.Single(Leaves, l => (string)l["Comments"] == "Dentist");
        Assert.Equal(DateTime.Today.AddDays(200), (DateTime)leave["StartDate"]);
        // The Day Shift picked above is expected to be stored as shift type id 1.
        Assert.Equal(1, (int)leave["StartShiftTypeId"]);
        Assert.Contains("== Leave Requests ==", Screen);
        Assert.Contains("Personal | Unavailable for | Day Shift", Screen);

        // The newest leave is listed first; editing loads it into the entry page.
        await app.Tap("Edit");
        Assert.Contains("picker : Personal", Screen);
        await app.Do("type 7 Dentist and check-up");
        await app.Tap("Save");
        await app.Do("answer Yes");
        // The leave row captured before the edit is read again, so this passes only if the store
        // changed that same row in place.
        Assert.Equal("Dentist and check-up", (string)leave["Comments"]);

        await app.Tap("Delete");
        await app.Do("answer Yes");
        Assert.DoesNotContain(Leaves, l => (string)l["Comments"] == "Dentist and check-up");
        // The screen is checked as well as the store, so the list must reload after the delete.
        Assert.DoesNotContain("Dentist", Screen);
    }

    [Fact]
    public async Task WorkTimesShowForADayMovedByDayOrPicked()
    {
        await app.LogIn();
        await app.Do("open Work Time History");
        Assert.Contains("City Council", Screen);
        Assert.Contains("8 Hours 0 Minutes", Screen);

        // The first line steps to the previous day, so that day's employer replaces the first one
        // on screen.
        await app.Do("tap 1");
        Assert.Contains("Roads Authority", Screen);
        Assert.Contains("Start and finish times have not both been entered.", Screen);
        Assert.DoesNotContain("City Council", Screen);

        // The third line steps forward again, back to the first day.
        await app.Do("tap 3");
        Assert.Contains("City Council", Screen);

        await app.Do($"pick 2 {Day(-3)}");
        Assert.Contains("No work time history.", Screen);

        // Two days forward before the first day's times came: the times are the last day's.
        var times = (DorraNor.ViewModels.Employee.EmployeeWorkTimeViewModel)app.Phone.CurrentPage.BindingContext;
        // Both steps run in one loop turn, so two loads are in flight. Starting from Day(-3), two
        // steps forward give Day(-1), and the screen must show that day's data even if the earlier
        // load finishes later.
        await app.Phone.Loop.Run(() => { times.NextShiftDateCommand.Execute(null); times.NextShiftDateCommand.Execute(null); });
        // A zero wait lets the pending loads finish before the screen is read.
        await app.Do("wait 0");
        Assert.Contains($"date: {Day(-1)}", Screen);
        Assert.Contains("City Council", Screen);
    }

    [Fact]
    public async Task WalletDocumentIsFoundViewedOpenedAndSaved()
    {
        await app.LogIn();
        // The lower-case search still finds "First Aid Certificate.pdf", so the filter ignores
        // case.
        await app.Do("open Wallet", "type 1 first aid");
        Assert.Contains("First Aid Certificate.pdf", Screen);
        Assert.DoesNotContain("White Card.pdf", Screen);

        await DocumentAction("First Aid Certificate.pdf", "View");
        Assert.IsType<PDFViewer>(app.Phone.CurrentPage);
        Assert.Contains("PDF, 1 page", Screen);
        await app.Do("back");

        await DocumentAction("First Aid Certificate.pdf", "View in external app");
        // The phone only reports the open request in Said, so the check looks for the file's name
        // there.
        Assert.Contains(app.Phone.Said, s => s.StartsWith("would open file") && s.Contains("First Aid Certificate.pdf"));

        await DocumentAction("First Aid Certificate.pdf", "Download");
        // The saved copy must match the stored file byte for byte, not just exist.
        Assert.Equal(File.ReadAllBytes(app.Store.FilePath("employee-first-aid.pdf")), Saved("First Aid Certificate.pdf"));
    }

    [Fact]
    public async Task GeneralDocumentInAFolderIsViewedOpenedAndSaved()
    {
        await app.LogIn();
        await app.Do("open General Documents");
        await app.Tap("Safety");
        Assert.Contains("PPE Policy.pdf", Screen);

        await DocumentAction("Sign Layout.png", "View");
        var image = Assert.IsType<ImageViewer>(app.Phone.CurrentPage).FindByName<Image>("img");
        // The image page must show the stored file's bytes, read through the file path in its
        // FileImageSource.
        Assert.Equal(File.ReadAllBytes(app.Store.FilePath("general-sign-layout.png")), File.ReadAllBytes(((FileImageSource)image.Source).File));
        await app.Do("back");

        await DocumentAction("PPE Policy.pdf", "View in external app");
        Assert.Contains(app.Phone.Said, s => s.StartsWith("would open file") && s.Contains("PPE Policy.pdf"));

        await DocumentAction("PPE Policy.pdf", "Download");
        Assert.Equal(File.ReadAllBytes(app.Store.FilePath("general-ppe-policy.pdf")), Saved("PPE Policy.pdf"));

        // Another folder's file of the same name is its own document.
        using var kept = app.Keep("GeneralDocuments");
        // A file named like the Safety one, with other content, is added to the second folder,
        // which the test then opens as Human Resources.
        app.Change(() => ((JArray)app.Store.Data["GeneralDocuments"]["Folders"][1]["Files"]).Add(new JObject { ["DocumentId"] = 22, ["Name"] = "PPE Policy.pdf", ["File"] = "general-leave-policy.pdf" }));
        // The first line goes up from Safety to the root folder list.
        await app.Do("tap 1");
        await app.Tap("Human Resources");
        await DocumentAction("PPE Policy.pdf", "Download");
        Assert.Equal(File.ReadAllBytes(app.Store.FilePath("general-leave-policy.pdf")), Saved("PPE Policy.pdf"));
    }

    /// <summary>Leave that lacks its type or whose dates are out of order stays on the page; so does leave the server refuses.</summary>
    [Fact]
    public async Task LeaveThatBreaksARuleIsNotSaved()
    {
        await app.LogIn();
        await app.Do("open Leave Requests");
        var count = Leaves.Count();
        await app.Tap("New Leave Request");
        await app.Do("pick 1 Personal", $"pick 3 {Day(300)}", $"pick 5 {Day(299)}", "type 7 Broken rule");
        // After a refused save, the rule's message must be on screen and the entry page must still
        // be showing.
        async Task SaveRefused(string message)
        {
            await app.Tap("Save");
            await app.Do("answer Yes");
            Assert.Contains(message, Screen);
            Assert.Contains("== EmployeeLeaveEntry ==", Screen);
        }

        // The shift type is still unpicked, so this rule is checked first, even though the dates
        // are also reversed. Day(299) is before Day(300).
        await SaveRefused("Unavailable Shifts are required.");
        await app.Do("pick 2 Day Shift");
        await SaveRefused("Finish Date must be greater than or equal to Start Date.");
        await app.Do($"pick 3 {Day(14)}", $"pick 5 {Day(14)}");
        // Both dates at Day(14) fall on an existing leave, so the refusal comes from the overlap
        // check.
        await SaveRefused("This leave overlaps your leave from");
        // None of the three refused saves may have added a row.
        Assert.Equal(count, Leaves.Count());
    }

    [Fact]
    public async Task FoldersOpenForwardAndBackAndSearchFiltersTheFolder()
    {
        await app.LogIn();
        await app.Do("open General Documents");
        var vm = (GeneralDocumentsViewModel)app.Phone.CurrentPage.BindingContext;
        await app.Tap("Safety");
        await app.Tap("Forms");
        // The folder path is built with Path.Join, so the expected value uses the platform's
        // separator.
        Assert.Equal(Path.Join("Safety", "Forms"), vm.FolderPath);
        Assert.Contains("Incident Report Form.pdf", Screen);
        Assert.DoesNotContain("PPE Policy.pdf", Screen);

        // Up fails while the server misses the folder: the listing and its path stay.
        using (app.Keep("GeneralDocuments"))
        {
            // Renaming the parent folder in the store makes going up fail, because the page looks
            // the folder up by its name.
            app.Change(() => app.Store.Data["GeneralDocuments"]["Folders"][0]["Name"] = "Safety Old");
            await app.Do("tap 1");
            Assert.Contains("Folder Safety not found.", Screen);
            Assert.Equal(Path.Join("Safety", "Forms"), vm.FolderPath);
        }

        await app.Do("tap 1");
        Assert.Equal("Safety", vm.FolderPath);
        // Upper-case "POLICY" matches "PPE Policy.pdf", and the filter also hides the Forms
        // folder, so it applies to subfolders as well as files.
        await app.Do("type 2 POLICY");
        Assert.Contains("PPE Policy.pdf", Screen);
        Assert.DoesNotContain("Safety Manual.pdf", Screen);
        Assert.DoesNotContain("Forms", Screen);
        // Typing a single space is the way the search is cleared here, and the whole folder shows
        // again.
        await app.Do("type 2 ");
        Assert.Contains("Safety Manual.pdf", Screen);
        Assert.Contains("Forms", Screen);

        await app.Do("tap 1");
        // The root folder's path is an empty string.
        Assert.Equal(string.Empty, vm.FolderPath);
        Assert.Contains("Human Resources", Screen);
        Assert.Contains("Company Safety Manual.pdf", Screen);
    }
}

/// <summary>
/// Issue 12: messages and weekly availability, run from the flyout as jsmith; then the rules they rest on.
/// </summary>
[Collection("App")]
public class EmployeeMessageAndAvailabilityTests(AppFixture app)
{
    string Screen => app.Phone.Screen;

    /// <summary>
    /// WeekDay is taken modulo 7 before the cast, so a stored 7 becomes Sunday (0), while 1 to 6
    /// become Monday to Saturday.
    /// </summary>
    JObject Availability(string weekDay) => app.Store.List("EmployeeAvailabilities").Children<JObject>()
        .Single(a => (int)a["EmployeeId"] == 1 && ((DayOfWeek)((int)a["WeekDay"] % 7)).ToString() == weekDay);

    [Fact]
    public async Task MessageIsAcknowledgedAndTheListRefreshes()
    {
        using var kept = app.Keep("SMSMessages");
        await app.LogIn();
        await app.Do("open Messages");
        // The row is looked up before the tap, and the check reads the same object afterwards.
        var sms = app.Store.List("SMSMessages").Children<JObject>().Single(s => (int)s["SMSId"] == 3);
        // The acknowledge button is the line after the message's row.
        await app.Do($"tap {app.Phone.Find("Water main repair") + 1}");
        Assert.True((bool)sms["Acknowledged"]);
        Assert.Contains("Client postponed the works. | Acknowledged", Screen);

        // A message added after the page loaded shows only once the list is refreshed.
        app.Change(() => app.Store.List("SMSMessages").Add(new JObject { ["SMSId"] = 90, ["EmployeeId"] = 1, ["DayOffset"] = 0, ["SendTime"] = "00:01", ["MessageType"] = "Update", ["SMS"] = "Depot closes early today." }));
        await app.Do("refresh");
        Assert.Contains("Depot closes early today.", Screen);
    }

    [Fact]
    public async Task AcknowledgingAgainShowsTheServersReason()
    {
        using var kept = app.Keep("SMSMessages");
        await app.LogIn();
        await app.Do("open Messages");
        app.Change(() => app.Store.List("SMSMessages").Children<JObject>().Single(s => (int)s["SMSId"] == 2)["Acknowledged"] = true);   // on another phone meanwhile
        // The page was loaded while the message was still unacknowledged, so it still offers the
        // button, and the tap reaches the server.
        await app.Do($"tap {app.Phone.Find("Pacific Hwy Chatswood") + 1}");
        Assert.Contains("This message has already been acknowledged.", Screen);
    }

    [Fact]
    public async Task AvailabilityNightIsChangedAndSaved()
    {
        using var kept = app.Keep("EmployeeAvailabilities");
        await app.LogIn();
        await app.Do("open Availability");
        var day = DateTime.Today.AddDays(3).DayOfWeek.ToString();
        var before = (bool)Availability(day)["AvailableNight"];
        // Toggling two lines below the day's row flips night availability, as the assertion on
        // AvailableNight checks. Tapping three lines below saves the change.
        await app.Do($"toggle {app.Phone.Find(day) + 2}");
        await app.Do($"tap {app.Phone.Find(day) + 3}");

        Assert.Equal(!before, (bool)Availability(day)["AvailableNight"]);
        var row = ((EmployeeAvailabilityListViewModel)app.Phone.CurrentPage.BindingContext).Availabilities.Single(a => a.WeekDayName == day);
        // After a save, the row must no longer be marked as modified.
        Assert.False(row.IsModified);
    }

    /// <summary>Today's confirmed day shifts stand when today's day is marked unavailable: the server warns, and the warning goes once available again.</summary>
    [Fact]
    public async Task MarkingADayWithConfirmedShiftsUnavailableShowsTheServersWarning()
    {
        using var kept = app.Keep("EmployeeAvailabilities");
        await app.LogIn();
        await app.Do("open Availability");
        var day = DateTime.Today.DayOfWeek.ToString();
        var row = ((EmployeeAvailabilityListViewModel)app.Phone.CurrentPage.BindingContext).Availabilities.Single(a => a.WeekDayName == day);
        // Today's day is first made available and saved if it is not, so the next toggle always
        // marks it unavailable. The first save must raise no warning.
        if (!row.AvailableDay)
        {
            await app.Do($"toggle {app.Phone.Find(day) + 1}", $"tap {app.Phone.Find(day) + 3}");
            Assert.Null(row.AvailabilityWarning);
        }

        await app.Do($"toggle {app.Phone.Find(day) + 1}", $"tap {app.Phone.Find(day) + 3}");
        Assert.False((bool)Availability(day)["AvailableDay"]);
        // The warning is read from the same row object the list holds, so the save must set it on
        // that row. The date in the text is written as dd/MM/yyyy.
        Assert.Contains($"You are confirmed for a day shift on {DateTime.Today:dd/MM/yyyy}", row.AvailabilityWarning);
        Assert.Contains(row.AvailabilityWarning, Screen);
    }
}
