/*
 * Runs the employee's shift pages through the app as a phone user: the shift list, confirming or
 * declining, linked shifts, past shifts, a shift's details and team, the permit, its documents and
 * docket take-overs. The shared base finds rows by their text on the screen, taps buttons below
 * them, and fetches store rows by id. Tests that change store data open an app.Keep scope first
 * and make the change through app.Change, then check both the screen and the stored row.
 */
using CommunityToolkit.Maui.Storage;
using DorraNor.Pages.Shift;
using DorraNor.ViewModels.Shift;
using Newtonsoft.Json.Linq;

namespace DorraNor.Tests;

/// <summary>Helpers of the shifts tests: finding rows on the screen and in the server's data.</summary>
public abstract class ShiftsTestBase(AppFixture app)
{
    protected readonly AppFixture app = app;

    protected static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

    /// <summary>The screen from the line holding row on.</summary>
    protected string After(string row)
    {
        // An ordinal search finds the text anywhere on a line. The returned text runs to the end
        // of the screen, so checks on it also cover every row below.
        var at = app.Phone.Screen.IndexOf(row, StringComparison.Ordinal);
        Assert.True(at >= 0, $"'{row}' is not on the screen:\n{app.Phone.Screen}");
        return app.Phone.Screen[at..];
    }

    protected Task TapBelow(string row, string text) => app.Phone.Execute($"tap {app.Below(row, text)}");

    /// <summary>
    /// The id is read as int?, so entries without that field give null and are skipped rather than
    /// throwing.
    /// </summary>
    protected JObject Row(string list, string idField, int id) => app.Store.List(list).Children<JObject>().First(x => (int?)x[idField] == id);

    protected async Task OpenDetails(string row)
    {
        await TapBelow(row, "Details");
        // Fails the test unless the tap opened the shift details page.
        Assert.IsType<ShiftDetails>(app.Phone.CurrentPage);
    }
}

/// <summary>Issue 5: the employee's shifts, confirming and declining, linked shifts, past shifts.</summary>
[Collection("App")]
public class ShiftsListTests(AppFixture app) : ShiftsTestBase(app)
{
    [Fact]
    public async Task ShiftsPageListsTodaysAndLaterShiftsAndPullToRefreshReloads()
    {
        using var kept = app.Keep("Shifts");
        var phone = await app.LogIn();
        Assert.Contains("King St & Enmore Rd", phone.Screen);     // today
        Assert.Contains("Pacific Hwy, Chatswood", phone.Screen);  // tomorrow
        Assert.DoesNotContain("Oxford St", phone.Screen);         // yesterday
        // The linked shift's location appears on only one line, so it is not listed as a shift of
        // its own.
        Assert.Single(phone.Screen.Split('\n'), l => l.Contains("Princes Hwy")); // the linked shift is reached from its primary

        app.Change(() => Row("Shifts", "ShiftId", 7)["DayOffset"] = 2);
        // The list does not follow store changes until it is refreshed.
        Assert.DoesNotContain("Parramatta Rd", phone.Screen);
        await app.Do("refresh");
        Assert.Contains("Parramatta Rd", phone.Screen);
    }

    [Theory]
    [InlineData("Confirm")]
    [InlineData("Decline")]
    public async Task ConfirmOrDeclineFromARowShowsAndKeepsTheAnswer(string answer)
    {
        using var kept = app.Keep("ShiftEmployees");
        var staff = Row("ShiftEmployees", "ShiftEmployeeId", 105);
        // Both flags are cleared first, so the row offers Confirm and Decline whatever an earlier
        // test left behind.
        app.Change(() => { staff["Confirmed"] = false; staff["Declined"] = false; });
        await app.LogIn();

        await TapBelow("Pacific Hwy", answer);

        bool confirmed = answer == "Confirm";
        Assert.Equal(confirmed, (bool)staff["Confirmed"]);
        Assert.Equal(!confirmed, (bool)staff["Declined"]);
        var row = After("Pacific Hwy");
        // After the answer, no Confirm button is left on this row or any row below it.
        Assert.DoesNotContain("Confirm", row);
        // Details is offered only on a confirmed shift, and Declined is shown only on a declined
        // one.
        Assert.Equal(confirmed, row.Contains("[button] Details"));
        Assert.Equal(!confirmed, row.Contains("Declined"));
    }

    [Fact]
    public async Task LinkedShiftsListTheJobsShiftsAndOpenTheirDetails()
    {
        var phone = await app.LogIn();
        await TapBelow("Princes Hwy", "Linked Shifts");
        Assert.Contains("Primary Shift", phone.Screen);
        Assert.Contains("Team Leader(s) | Anna Miller", phone.Screen);

        // The details of the linked shift row are opened, not those of the primary.
        await TapBelow("| Linked Shift |", "Details");
        Assert.Contains("Southbound closure (team 2).", phone.Screen);
        await app.Tap("Back");
        // Back returns to the linked shifts page rather than the shift list.
        Assert.IsType<LinkedShifts>(phone.CurrentPage);
        await app.Tap("Back to Shift List");
        Assert.IsType<EmployeeShifts>(phone.CurrentPage);
    }

    [Fact]
    public async Task PastShiftsStepByDayUpToYesterdayAndOpenOldShiftsReadOnly()
    {
        var phone = await app.LogIn();
        await app.Do("open Past Shifts");
        Assert.Contains($"date: {Day(-1)}", phone.Screen);
        Assert.Contains("Oxford St", phone.Screen);

        // Stepping forward from yesterday stays on yesterday, because past shifts end there.
        await app.Do("tap 3");                                   // next: yesterday is the last day
        Assert.Contains($"date: {Day(-1)}", phone.Screen);
        await app.Do("tap 1");                                   // previous
        Assert.Contains($"date: {Day(-2)}", phone.Screen);
        Assert.Contains("Client postponed the works.", phone.Screen);
        Assert.DoesNotContain("Oxford St", phone.Screen);
        await app.Do($"pick 2 {Day(-3)}");
        Assert.Contains("No shifts.", phone.Screen);
        // Two days forward before the first day's shifts came: the list is the last day's.
        var past = (PastShiftListViewModel)phone.CurrentPage.BindingContext;
        // Starting from Day(-3), two forward steps in one loop turn should end on Day(-1), and
        // that day's list must win even if the first load ends later.
        await phone.Loop.Run(() => { past.NextShiftDateCommand.Execute(null); past.NextShiftDateCommand.Execute(null); });
        await app.Do("wait 0");
        Assert.Contains($"date: {Day(-1)}", phone.Screen);
        Assert.Contains("Oxford St", phone.Screen);

        await app.Do($"pick 2 {Day(-10)}");
        await OpenDetails("Parramatta Rd");
        // Shifts opened from the past list are read-only.
        Assert.True(((ShiftDetailsViewModel)phone.CurrentPage.BindingContext).ReadOnly);
        Assert.Contains("Kerb renewal", phone.Screen);
        Assert.DoesNotContain("Add Docket", phone.Screen);       // the supervisor could add one on an editable shift
    }
}

/// <summary>Issue 6: a shift's details, its permit, documents and linked docket, and the pages it opens.</summary>
[Collection("App")]
public class ShiftDetailsTests(AppFixture app) : ShiftsTestBase(app)
{
    [Fact]
    public async Task DetailsShowTheShiftTeamVehiclesAndBoardsAndCallOrMap()
    {
        var phone = await app.LogIn();
        await OpenDetails("King St");
        Assert.Contains("Lane closure - King St", phone.Screen);
        Assert.Contains("MOA-2231", phone.Screen);
        await app.Tap("Call");
        await app.Tap("Map");
        Assert.Contains("would dial 0411222333", phone.Said);
        Assert.Contains(phone.Said, s => s.StartsWith("would open the map at -33.8981,151.1794"));

        await app.Tap("Team");
        Assert.Contains("Hi-vis vest, hard hat, safety boots", phone.Screen);
        var team = After("Supervisors");                          // roles in order, each with its people
        // Each role's people come before the next role's heading, so the roles are listed in
        // order.
        Assert.True(team.IndexOf("John Smith") < team.IndexOf("TeamLeaders") && team.IndexOf("Peter Brown") < team.IndexOf("Controllers"));
        Assert.Contains("Start Depot | 06:00", After("John Smith"));
        Assert.Contains("Meet at site 07:00", After("Anna Miller"));
        // The hire worker's number must not appear anywhere on the team screen.
        Assert.DoesNotContain("0400000009", phone.Screen);      // the hire worker's number is hidden
        await TapBelow("Anna Miller", "Call");
        Assert.Contains("would dial 0400000002", phone.Said);

        await app.Tap("Vehicles");
        Assert.Contains("Ute - TC-101", phone.Screen);
        Assert.Contains("Truck - TMA-220", phone.Screen);
        await app.Tap("Arrow Boards");
        Assert.Contains("Trailer Arrow Board - AB-01", phone.Screen);
        await app.Tap("Checklists");
        Assert.Contains("Add Checklist", phone.Screen);
    }

    [Fact]
    public async Task ATeamLeaderMayAddTheDocketOnceAReloadShowsNoSupervisor()
    {
        using var kept = app.Keep("ShiftEmployees", "Checklists");
        // Marking employee 105 as supervisor hides Add Docket from amiller as team leader.
        app.Change(() => Row("ShiftEmployees", "ShiftEmployeeId", 105)["Role"] = "Supervisor");
        var phone = await app.LogIn("amiller", "field456");
        await OpenDetails("Pacific Hwy");
        Assert.DoesNotContain("Add Docket", phone.Screen);

        // The supervisor leaves the shift; the page reloads when it shows again after a checklist.
        app.Change(() => Row("ShiftEmployees", "ShiftEmployeeId", 105)["Role"] = "Controller");
        await app.Tap("Checklists");
        await app.Tap("Add Checklist");
        // The template picker is found by its placeholder text, and its first option is chosen.
        await app.Do($"pick {phone.Find("-Select Template-")} 1");
        await app.Tap("[button] Start");
        await app.Do("back");
        // Going back to the details page must reload the team, so the role change shows as Add
        // Docket.
        await app.Tap("[button] Details");
        Assert.Contains("Add Docket", phone.Screen);
    }

    [Fact]
    public async Task PermitIsActivatedAndDeactivatedAfterConfirmingWithTheDevicesLocation()
    {
        using var kept = app.Keep("Shifts");
        var shift = Row("Shifts", "ShiftId", 1);
        var phone = await app.LogIn();
        await OpenDetails("King St");

        await app.Tap("Permit Activated");
        await app.Do("answer No");
        // Answering No leaves the permit unactivated in the store.
        Assert.Null((string)shift["PermitActivatedDateTime"]);
        await app.Tap("Permit Activated");
        await app.Do("answer Yes");
        Assert.NotNull((string)shift["PermitActivatedDateTime"]);
        // The activation stores the device's latitude, compared to four decimal places.
        Assert.Equal(-33.8688, (double)shift["PermitActivation"]["Latitude"], 4);
        Assert.Contains("Deactivate Permit", phone.Screen);
        Assert.DoesNotContain("[button] Permit Activated", phone.Screen);

        await app.Tap("Deactivate Permit");
        // The confirmation is checked while it is still waiting for an answer.
        Assert.Contains("deactivated", phone.Pending.Text);
        await app.Do("answer Yes");
        Assert.NotNull((string)shift["PermitDeactivatedDateTime"]);
        Assert.Contains("Deactivated ", phone.Screen);
        Assert.DoesNotContain("Deactivate Permit", phone.Screen);
    }

    [Fact]
    public async Task DocumentsAreViewedInTheAppOpenedWithTheDeviceAndSaved()
    {
        var phone = await app.LogIn();
        await OpenDetails("King St");
        await app.Tap("Documents");
        await app.Do($"type {phone.Find("search")} TRAFFIC");
        // An upper-case search leaves exactly one row, so it ignores case. Row names are the text
        // after "[row] ".
        Assert.Equal(["traffic-guidance.png"], phone.Screen.Split('\n').Where(l => l.Contains("[row]")).Select(l => l.Split("[row] ")[1]));
        // A single space clears the search, so every document row is back for the taps below.
        await app.Do($"type {phone.Find("search")} ");

        await TapBelow("site-plan.pdf", "[button]");
        await app.Do("answer View");
        Assert.Equal("PDFViewer", phone.CurrentPage.GetType().Name);
        Assert.Contains("unlicensed Syncfusion component", phone.Screen);
        Assert.Contains("PDF, 1 page", phone.Screen);
        await app.Do("back");

        await TapBelow("traffic-guidance.png", "[button]");
        await app.Do("answer View");
        Assert.Equal("ImageViewer", phone.CurrentPage.GetType().Name);
        await app.Do("back");

        await TapBelow("site-plan.pdf", "[button]");
        await app.Do("answer View in external app");
        Assert.Contains(phone.Said, s => s.StartsWith("would open file") && s.Contains("site-plan.pdf"));

        // The download is expected under the file's own name in the saver's folder.
        var saved = Path.Combine(FileSaver.Folder, "traffic-guidance.png");
        await TapBelow("traffic-guidance.png", "[button]");
        await app.Do("answer Download");
        Assert.Equal(File.ReadAllBytes(app.Store.FilePath("traffic-guidance.png")), File.ReadAllBytes(saved));
    }

    [Fact]
    public async Task SupervisorTakesOverTheLinkedShiftsDocket()
    {
        using var kept = app.Keep("Dockets");
        var phone = await app.LogIn();
        await TapBelow("Princes Hwy", "Linked Shifts");
        await OpenDetails("| Linked Shift |");
        Assert.Contains("already been created by Anna Miller", phone.Screen);

        await app.Tap("Take Over Docket");
        await app.Do("answer Yes");
        // The docket's creator becomes 1 instead of 2.
        Assert.Equal(1, (int)Row("Dockets", "ShiftDocketId", 401)["CreatedByEmployeeId"]);
        Assert.Contains("Edit Docket", phone.Screen);
        Assert.DoesNotContain("Take Over Docket", phone.Screen);
    }

    [Fact]
    public async Task ATakeOverTheServerRefusesShowsItsReason()
    {
        using var kept = app.Keep("Dockets");
        var phone = await app.LogIn();
        await TapBelow("Princes Hwy", "Linked Shifts");
        await OpenDetails("| Linked Shift |");
        var docket = Row("Dockets", "ShiftDocketId", 401);
        // The docket is approved after the page loaded, so the page still offers the take-over.
        app.Change(() => docket["Approved"] = true);             // approved meanwhile

        await app.Tap("Take Over Docket");
        await app.Do("answer Yes");
        Assert.Contains("The docket has already been approved.", phone.Screen);
        // A refused take-over leaves the creator unchanged and keeps the button.
        Assert.Equal(2, (int)docket["CreatedByEmployeeId"]);
        Assert.Contains("Take Over Docket", phone.Screen);
    }
}
