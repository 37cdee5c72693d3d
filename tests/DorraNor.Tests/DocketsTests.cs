/*
 * These xUnit tests drive the docket and approval screens of the phone app through the shared
 * fixture's text commands ("tap", "type", "pick", "toggle", "draw", "answer") and then check both
 * the rendered screen text and the JSON records in the fixture's store. Each test first takes a
 * `Keep` handle on the lists it changes, adjusts seeded records inside `Change`, logs in and walks
 * the pages. The base class gives every test the same yesterday's docket, id 402 on shift 5, made
 * editable. It also gives a way to read the current page's view model and a way to look up a
 * stored docket. The `[Collection("App")]` attribute makes all four test classes share one fixture
 * instance, and xUnit does not run tests of one collection in parallel, so one test's changes to
 * the store cannot overlap another's.
 */
using System.Globalization;
using DorraNor.Pages.Shift;
using DorraNor.ViewModels.Shift.Docket;
using Newtonsoft.Json.Linq;
using SkiaSharp;

namespace DorraNor.Tests;

/// <summary>Helpers of the docket tests: the docket on the screen and on the server, yesterday's docket opened.</summary>
public abstract class DocketsTestBase(AppFixture app)
{
    /// <summary>
    /// Kept as a field so the helpers below and the derived test classes reach the same fixture
    /// that xUnit injects into the primary constructor.
    /// </summary>
    protected readonly AppFixture app = app;

    /// <summary>
    /// Both the docket page and the approval page are bound to this view model type, so the same
    /// property serves tests on either page. On any other page the cast throws.
    /// </summary>
    protected ShiftDocketViewModel Docket => (ShiftDocketViewModel)app.Phone.CurrentPage.BindingContext;

    /// <summary>
    /// `nth` picks among several matching controls under the same row label, counting from 0. For
    /// example, an employee row's time pickers are start (0), finish (1) and break start (2).
    /// </summary>
    protected int Below(string row, string text, int nth = 0) => app.Below(row, text, nth);

    /// <summary>
    /// `First` throws if no stored docket has the id, so a missing seed record fails the test at
    /// once rather than later with a null.
    /// </summary>
    protected JObject Stored(int shiftDocketId) => app.Store.List("Dockets").Children<JObject>().First(d => (int)d["ShiftDocketId"] == shiftDocketId);

    /// <summary>
    /// Yesterday's docket (shift 5), made jsmith's and not yet approved, opened from Past Shifts on its
    /// docket page: it has times, an answered roof-mounted arrow board and an after care item.
    /// </summary>
    protected async Task OpenYesterdaysDocket()
    {
        // The changes are made to the stored record before logging in, so the app loads the docket
        // already in this state.
        app.Change(() =>
        {
            var docket = Stored(402);
            // Making employee 1 the creator lets that employee, who also appears as the approver
            // in the approval tests, edit the docket.
            docket["CreatedByEmployeeId"] = 1;
            docket["Approved"] = false;
            // Removing the approval fields, and not only clearing `Approved`, leaves the docket
            // looking as if it had never been approved. Later asserts on `ApprovedBy` rely on that
            // field being absent.
            foreach (var field in new[] { "ApprovedBy", "ApprovedMinutes", "Rating", "RatingComments" }) docket.Remove(field);
        });
        await app.LogIn();
        await app.Do("open Past Shifts");
        await app.Tap("Details");
        await app.Tap("Edit Docket");
        // Checking the page type here makes a navigation failure show up in the helper rather than
        // in each test's first step.
        Assert.IsType<ShiftDocket>(app.Phone.CurrentPage);
    }

    /// <summary>Sends yesterday's docket for approval: it is saved and the approval page opens.</summary>
    protected async Task OpenYesterdaysApproval()
    {
        await OpenYesterdaysDocket();
        // Sending for approval saves the docket first, so tests that start from here work on the
        // saved version.
        await app.Tap("SignOff");
        await app.Tap("Send for Approval");
        Assert.IsType<ShiftDocketApproval>(app.Phone.CurrentPage);
    }
}

/// <summary>Issue 7: add or edit a shift's docket, fill it in, save it.</summary>
[Collection("App")]
public class DocketsEntryTests(AppFixture app) : DocketsTestBase(app)
{
    [Fact]
    public async Task AddDocketFromShiftDetailsFillItInAndSaveThenEditIt()
    {
        // The handle is disposed when the test ends, including when an assertion throws.
        using var kept = app.Keep("Dockets");
        // `ToList` takes the matches first, so the dockets are removed after enumeration and the
        // array is not changed while it is being walked. Removing shift 1's docket makes its
        // details page offer Add Docket.
        app.Change(() => app.Store.List("Dockets").Where(d => (int)d["ShiftId"] == 1).ToList().ForEach(d => d.Remove()));
        var phone = await app.LogIn();
        await app.Do("tap " + Below("King St", "Details"));
        await app.Tap("Add Docket");
        // Adding a docket first raises the site hazard prompt, and answering it is what opens the
        // docket page.
        Assert.Contains("Site Hazard Assessment (Required)", phone.Pending.Text);
        await app.Do("answer Continue to Docket");
        Assert.IsType<ShiftDocket>(phone.CurrentPage);

        // The two entries under the first row label are the docket number (nth 0) and the purchase
        // order number (nth 1).
        await app.Do($"type {Below("Dave Turner", "entry")} D-1001", $"type {Below("Dave Turner", "entry", 1)} PO-77", $"type {phone.Find("editor")} Signs packed away.");
        await app.Tap("Employees");
        // Copy Times copies the first employee's start, finish, break minutes and break start into
        // the rows below it.
        await app.Do($"pick {Below("John Smith", "time:")} 07:00", $"pick {Below("John Smith", "time:", 1)} 15:30",
            $"type {Below("John Smith", "entry")} 30", $"pick {Below("John Smith", "time:", 2)} 11:00", $"tap {Below("John Smith", "Copy Times")}");
        await app.Do($"toggle {Below("Tom Hill", "checkbox")}", $"pick {Below("Peter Brown", "picker")} Spotter");
        // This row shows 8 hours because the copied times give 15:30 minus 07:00, which is 8h30,
        // less a 30-minute break.
        Assert.Contains("Peter Brown | No Show | Work Type | Start | Finish | Break Minutes | Break Start | 8 Hours 0 Minutes", phone.Screen);
        await app.Tap("Vehicles");
        await app.Do($"toggle {Below("TC-101", "Yes")}");
        await app.Tap("ArrowBoards");
        // Adding the arrow board to after care creates the first of the two after care items
        // checked below.
        await app.Tap("Add to After Care");
        await app.Tap("AfterCares");
        await app.Tap("Add After Care");
        // The pickup date is picked two days ahead, so the stored `PickupDayOffset` should be 2.
        await app.Do($"pick {Below("Equipment *", "picker")} Traffic cone", $"type {Below("Equipment *", "entry")} 12",
            $"pick {Below("Equipment *", "date:")} {DateTime.Today.AddDays(2):yyyy-MM-dd}", $"pick {Below("Equipment *", "picker", 1)} TMA-220");
        await app.Tap("Save");

        Assert.Contains("== Shifts ==", phone.Screen);
        var docket = app.Store.List("Dockets").Children<JObject>().Single(d => (int)d["ShiftId"] == 1);
        // The three screen entries are checked against their stored fields, matched pairwise and
        // in order.
        Assert.Equal(["D-1001", "PO-77", "Signs packed away."], new[] { "DocketNumber", "PurchaseOrderNumber", "Comment" }.Select(f => (string)docket[f]));
        var employees = docket["Employees"].ToDictionary(e => (int)e["ShiftEmployeeId"]);
        // Times are stored as minutes from midnight: 07:00 is 420, 15:30 is 930 and 11:00 is 660.
        // Employees 101 to 103 all carry them, which proves Copy Times reached the rows below.
        Assert.All(new[] { 101, 102, 103 }, id => Assert.Equal((420, 930, 660, 30), ((int)employees[id]["StartMinutes"], (int)employees[id]["FinishMinutes"], (int)employees[id]["BreakStartMinutes"], (int)employees[id]["BreakMinutes"])));
        // Work type 2 is the value stored for the Spotter pick on employee 103.
        Assert.Equal(2, (int)employees[103]["WorkTypeId"]);
        // Employee 104 is the row whose checkbox was toggled, so it is stored as a no show.
        Assert.True((bool)employees[104]["NoShow"]);
        Assert.True((bool)docket["Vehicles"].Single(v => (int)v["ShiftVehicleId"] == 201)["RoofMountedArrowBoardUsed"]);
        // There are two items: the arrow board added from the arrow boards tab and the cones.
        Assert.Equal(2, docket["AfterCares"].Count());
        // The cast is `int?` because the arrow board item may have no `EquipmentId`, and a plain
        // `int` cast of a null token would throw.
        var cones = docket["AfterCares"].Single(a => (int?)a["EquipmentId"] == 2);
        Assert.Equal(("Traffic cone", 12, 2), ((string)cones["Equipment"], (int)cones["Quantity"], (int)cones["PickupDayOffset"]));

        // Reopening the docket checks that the saved values load back into the view model and are
        // not only present in the store.
        await app.Do("tap " + Below("King St", "Details"));
        await app.Tap("Edit Docket");
        await app.Do("answer Continue to Docket");
        Assert.Equal("D-1001", Docket.DocketNumber);
        Assert.Equal("8 Hours 0 Minutes", Docket.Employees[0].Duration);
        Assert.Equal(2, Docket.VisibleAfterCares.Count);
    }
}

/// <summary>Issue 7: the rules the docket page rests on.</summary>
[Collection("App")]
public class DocketsRulesTests(AppFixture app) : DocketsTestBase(app)
{
    [Fact]
    public async Task AddDocketWarnsWhileTheMandatoryPermitIsNotActivated()
    {
        using var kept = app.Keep("Dockets", "ShiftSettings");
        app.Change(() =>
        {
            app.Store.List("Dockets").Where(d => (int)d["ShiftId"] == 1).ToList().ForEach(d => d.Remove());
            app.Store.Data["ShiftSettings"]["IsPermitActivationMandatory"] = true;
        });
        var phone = await app.LogIn();
        await app.Do("tap " + Below("King St", "Details"));
        await app.Tap("Add Docket");
        // With permit activation mandatory, the alert replaces the site hazard prompt, and no
        // docket is created afterwards.
        Assert.Equal("ALERT Road Occupancy Permit: Road Occupancy Permit must be activated before adding shift docket.", phone.Pending.Text);
        await app.Do("answer Ok");
        Assert.IsType<ShiftDetails>(phone.CurrentPage);
        Assert.DoesNotContain(app.Store.List("Dockets"), d => (int)d["ShiftId"] == 1);
    }

    [Fact]
    public async Task WorkTimesAreCheckedCopiedDownAndClearedAndInvalidOnesStopTheApproval()
    {
        using var kept = app.Keep("Dockets");
        await OpenYesterdaysDocket();
        var phone = app.Phone;
        await app.Tap("Employees");
        // The seeded docket gives the first employee 7 hours 30 minutes before anything is edited.
        Assert.Contains("John Smith | No Show | Work Type | Start | Finish | Break Minutes | Break Start | 7 Hours 30 Minutes", phone.Screen);

        // A break start of 15:15 is rejected against the row's other times, and the row message
        // reports it.
        await app.Do($"pick {Below("John Smith", "time:", 2)} 15:15");
        Assert.Equal("Invalid break start time.", Docket.Employees[0].Message);
        // Clearing the break start removes the error and brings back the original duration.
        await app.Do($"tap {Below("John Smith", "Clear", 2)}");
        Assert.Equal("7 Hours 30 Minutes", Docket.Employees[0].Duration);
        // A finish of 06:00 is earlier than the stored start of 07:30, so the row's times become
        // invalid.
        await app.Do($"pick {Below("John Smith", "time:", 1)} 06:00");
        Assert.False(Docket.Employees[0].ValidWorkTimes);
        Assert.Equal("Invalid Times.", Docket.Employees[0].Message);
        await app.Do($"pick {Below("John Smith", "time:", 1)} 16:00", $"pick {Below("John Smith", "time:", 2)} 12:00", $"tap {Below("John Smith", "Copy Times")}");
        Assert.Equal((new TimeSpan(16, 0, 0), new TimeSpan(12, 0, 0), "8 Hours 0 Minutes"), (Docket.Employees[1].FinishTime, Docket.Employees[1].BreakStartTime, Docket.Employees[1].Duration));
        // Splitting on the text yields one more piece than there are occurrences, so subtracting 1
        // counts the Copy Times buttons on screen.
        Assert.Equal(1, phone.Screen.Split("Copy Times").Length - 1);   // the last row has none to copy down to

        // Clearing the second row's start empties its duration, which leaves that row invalid for
        // sending.
        await app.Do($"tap {Below("Peter Brown", "Clear")}");
        Assert.Null(Docket.Employees[1].StartTime);
        Assert.Equal("", Docket.Employees[1].Duration);
        await app.Tap("SignOff");
        await app.Tap("Send for Approval");
        Assert.Equal("ALERT Invalid Data: Please correct invalid employee details.", phone.Pending.Text);
        await app.Do("answer Ok");
        Assert.IsType<ShiftDocket>(phone.CurrentPage);
        // 450 is 07:30, the seeded start, so the refused send saved none of the edits.
        Assert.Equal(450, (int)Stored(402)["Employees"][0]["StartMinutes"]);   // nothing was saved
    }

    [Fact]
    public async Task AfterCareItemsAreValidatedRemovedAndAnArrowBoardIsOfferedOnce()
    {
        using var kept = app.Keep("Dockets");
        await OpenYesterdaysDocket();
        var phone = app.Phone;
        await app.Tap("ArrowBoards");
        // The seeded docket already holds the arrow board as an after care item, so its button
        // shows it as added and does not offer it again.
        Assert.Contains("AB-01 | Added to After Care", phone.Screen);

        await app.Tap("AfterCares");
        await app.Tap("Add After Care");
        // The quantity is set to 0 and no equipment is picked, so the item breaks both rules shown
        // below.
        await app.Do($"type {Below("Equipment *", "entry")} 0");
        await app.Tap("Save");
        Assert.Equal("ALERT Invalid Data: Please correct invalid after care details.", phone.Pending.Text);
        await app.Do("answer Ok");
        Assert.Contains("Equipment is required. | Qty * | Min. 1 Quantity required.", phone.Screen);
        await app.Do($"tap {Below("Equipment *", "Remove")}");
        // Removing the arrow board's after care item makes its Add to After Care button appear
        // again.
        await app.Do($"tap {Below("AB-01", "Remove")}");
        Assert.Empty(Docket.VisibleAfterCares);
        await app.Tap("ArrowBoards");
        Assert.Contains("Add to After Care", phone.Screen);

        await app.Tap("Save");
        Assert.Contains("== Past Shifts ==", phone.Screen);
        // The saved docket has no after care items left, which confirms the removals were saved
        // and not only hidden.
        Assert.Empty(Stored(402)["AfterCares"]);
    }

    [Fact]
    public async Task AnAfterCareQuantityAbove255IsSaved()
    {
        using var kept = app.Keep("Dockets");
        await OpenYesterdaysDocket();
        await app.Tap("AfterCares");
        await app.Tap("Add After Care");
        // A quantity of 300 is above the 255 that fits in a byte, and the test checks it is stored
        // in full.
        await app.Do($"pick {Below("Equipment *", "picker")} Traffic cone", $"type {Below("Equipment *", "entry")} 300");
        await app.Tap("Save");
        Assert.Contains("== Past Shifts ==", app.Phone.Screen);
        Assert.Equal(300, (int)Stored(402)["AfterCares"].Last["Quantity"]);
    }

    [Fact]
    public async Task SavingOverAnotherUsersChangeShowsTheConcurrencyErrorAndReloadsTheDocket()
    {
        using var kept = app.Keep("Dockets");
        await OpenYesterdaysDocket();
        // Raising the stored `Version` after the docket has loaded makes the app's copy out of
        // date, as if another user had saved in between.
        app.Change(() => { Stored(402)["Comment"] = "Changed in the office."; Stored(402)["Version"] = (long)Stored(402)["Version"] + 1; });
        await app.Do("type " + Below("Dave Turner", "entry") + " D-9999");
        await app.Tap("Save");

        Assert.Equal("ALERT Concurrency Error: This docket has been changed by another user. It will be reloaded with their changes.", app.Phone.Pending.Text);
        await app.Do("answer Ok");
        Assert.IsType<ShiftDocket>(app.Phone.CurrentPage);
        // After the reload the page shows the other user's comment and the stored docket number,
        // and the typed D-9999 is lost.
        Assert.Equal(("Changed in the office.", "D-5512"), (Docket.Comment, Docket.DocketNumber));
        Assert.Equal("D-5512", (string)Stored(402)["DocketNumber"]);
    }
}

/// <summary>Issues 7 and 8: send a docket for approval, review it, approve it with the supervisor's signature, view an approved one.</summary>
[Collection("App")]
public class DocketsApprovalTests(AppFixture app) : DocketsTestBase(app)
{
    [Fact]
    public async Task SendForApprovalSavesTheDocketAndTheApprovalPageShowsItsDetailsEmployeesVehiclesAndAfterCare()
    {
        using var kept = app.Keep("Dockets");
        await OpenYesterdaysDocket();
        var phone = app.Phone;
        // The version is read before sending so the test can show afterwards that the send really
        // saved.
        var version = (long)Stored(402)["Version"];
        await app.Do("type " + Below("Dave Turner", "entry") + " D-5513");
        await app.Tap("SignOff");
        await app.Tap("Send for Approval");

        Assert.IsType<ShiftDocketApproval>(phone.CurrentPage);
        Assert.Equal("D-5513", (string)Stored(402)["DocketNumber"]);
        Assert.True((long)Stored(402)["Version"] > version);
        Assert.Contains("entry \"Docket number\": D-5513", phone.Screen);
        await app.Tap("Employees");
        // Yesterday's date is formatted with the invariant culture, so the expected text does not
        // depend on the machine's culture settings.
        Assert.Contains("[row] John Smith | WorkType | Traffic Control | Start | " + DateTime.Today.AddDays(-1).ToString("d MMMM yyyy", CultureInfo.InvariantCulture) + " | 07:30 | Finish", phone.Screen);
        Assert.Contains("Peter Brown | WorkType | Traffic Control", phone.Screen);
        await app.Tap("Vehicles");
        Assert.Contains("TC-101 | Driver | Peter Brown | Roof Mounted Arrow Board Used | Yes", phone.Screen);
        await app.Tap("Aftercare");
        Assert.Contains("Equipment | AB-01 | Qty | 1 |", phone.Screen);
        // The pickup date is expected to be today's date, in day/month/year form.
        Assert.Contains("Anticipated Pickup Date | " + DateTime.Today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " | Equipment Taken From Vehicle | TC-101", phone.Screen);
        await app.Tap("Back to Shift List");
        Assert.Contains("== Past Shifts ==", phone.Screen);
    }

    [Fact]
    public async Task SupervisorApprovesWithRatingAndSignatureAndShiftDetailsThenShowItApproved()
    {
        using var kept = app.Keep("Dockets");
        await OpenYesterdaysApproval();
        await app.Tap("Sign Off");
        // The draw command traces a line through four points on the signature pad. That line is
        // what the decoded image check below looks for.
        await app.Do($"type {Below("Approved By", "entry")} Karen Lee", $"type {Below("Supervisor Email", "entry")} karen.lee@metroroads.example",
            $"type {Below("How would you rate", "entry")} 5", $"type {app.Phone.Find("editor")} Great crew.", $"draw {app.Phone.Find("[drawing]")} 10,10 60,80 140,20 200,90");
        await app.Tap("Approve");
        // Approving asks for confirmation, and only the Yes answer sends the approval.
        await app.Do("answer Yes");

        Assert.Contains("Approved By\nKaren Lee", app.Phone.Screen);
        Assert.DoesNotContain("[button] Approve\n", app.Phone.Screen);
        var docket = Stored(402);
        Assert.True((bool)docket["Approved"]);
        // The approver id is 1, the same employee made the docket's creator in the setup helper.
        Assert.Equal(("Karen Lee", "karen.lee@metroroads.example", 5, "Great crew.", 1), ((string)docket["ApprovedBy"], (string)docket["SupervisorEmail"], (int)docket["Rating"], (string)docket["RatingComments"], (int)docket["ApprovedByEmployeeId"]));
        Assert.Equal(-33.8688m, (decimal)docket["Latitude"]);
        // The signature is stored as base64 image bytes. SkiaSharp decodes them, and `using`
        // releases the bitmap afterwards.
        using var signature = SKBitmap.Decode(Convert.FromBase64String((string)docket["Signature"]));
        Assert.Contains(signature.Pixels, p => p.Alpha > 0);   // the drawn line is in the image

        await app.Tap("Back to Shift List");
        await app.Tap("Details");
        await app.Tap("Edit Docket");
        // Once approved, Edit Docket opens the approval page instead of the docket page, and the
        // view model reports it as approved.
        Assert.IsType<ShiftDocketApproval>(app.Phone.CurrentPage);
        Assert.True(Docket.Approved);
        Assert.Equal("Karen Lee", Docket.ApprovedBy.Value);
    }

    [Fact]
    public async Task ApprovedDocketOpensReadOnlyFromAPastShiftAndReturnsToTheShiftList()
    {
        using var kept = app.Keep("Dockets", "ShiftSettings");
        // Setting the editable days to 0 makes the past shift offer View Docket rather than Edit
        // Docket.
        app.Change(() => { Stored(402)["CreatedByEmployeeId"] = 1; app.Store.Data["ShiftSettings"]["PastShiftEditableDays"] = 0; });
        await app.LogIn();
        await app.Do("open Past Shifts");
        await app.Tap("Details");
        await app.Tap("View Docket");

        Assert.Contains("== Docket ==", app.Phone.Screen);
        // The page is read-only, and its Sign Off tab shows the stored approver with no Approve
        // button.
        Assert.True(Docket.ReadOnly);
        await app.Tap("Sign Off");
        Assert.Contains("Approved By\nDave Turner", app.Phone.Screen);
        Assert.DoesNotContain("[button] Approve", app.Phone.Screen);
        await app.Tap("Back to Shift List");
        Assert.Contains("== Past Shifts ==", app.Phone.Screen);
    }
}

/// <summary>Issue 8: the rules the approval rests on.</summary>
[Collection("App")]
public class DocketsApprovalRulesTests(AppFixture app) : DocketsTestBase(app)
{
    [Fact]
    public async Task RequiredFieldsShowWhenEmptyAndNothingIsSent()
    {
        using var kept = app.Keep("Dockets");
        await OpenYesterdaysApproval();
        await app.Tap("Sign Off");
        // An address without an @-style form triggers the email error alongside the two
        // empty-field errors.
        await app.Do($"type {Below("Supervisor Email", "entry")} not-an-address");
        await app.Tap("Approve");
        await app.Do("answer Yes");
        Assert.Contains("Approved By is required.", app.Phone.Screen);
        Assert.Contains("Invalid E-mail Address.", app.Phone.Screen);
        Assert.Contains("Signature is required.", app.Phone.Screen);

        await app.Do($"toggle {Below("Comments", "checkbox")}");   // verbal approval: a reason instead of the signature
        await app.Tap("Approve");
        await app.Do("answer Yes");
        Assert.Contains("Signature not available reason is required.", app.Phone.Screen);
        // Neither failed attempt changed the stored docket.
        Assert.False((bool)Stored(402)["Approved"]);
    }

    [Fact]
    public async Task SupervisorNotAvailableNeedsTheApprovalCodeAndReasonInstead()
    {
        using var kept = app.Keep("Dockets");
        await OpenYesterdaysApproval();
        await app.Tap("Sign Off");
        await app.Do($"toggle {app.Phone.Find("checkbox")}");
        // Ticking the not-available checkbox hides the Approved By field. The approval code and
        // reason are required instead.
        Assert.DoesNotContain("Approved By", app.Phone.Screen);
        await app.Tap("Approve");
        await app.Do("answer Yes");
        Assert.Contains("Approval Code is required.", app.Phone.Screen);
        Assert.Contains("Not available reason is required.", app.Phone.Screen);

        await app.Do($"type {Below("Approval Code", "entry")} AC-42", $"type {Below("Not Available Reason", "entry")} Supervisor left site early.");
        await app.Tap("Approve");
        await app.Do("answer Yes");
        Assert.Contains("Supervisor was not available.", app.Phone.Screen);
        var docket = Stored(402);
        Assert.Equal((true, true, "AC-42", "Supervisor left site early."), ((bool)docket["Approved"], (bool)docket["SupervisorNotAvailable"], (string)docket["ApprovalCode"], (string)docket["NotAvailableReason"]));
        // `ApprovedBy` was removed during setup and stays absent, because a not-available approval
        // records no approver.
        Assert.Null((string)docket["ApprovedBy"]);
    }

    [Fact]
    public async Task AChecklistAwaitingTheOfficeStopsTheApprovalThoughTheMissingDriverChecklistIsANoShows()
    {
        using var kept = app.Keep("Dockets", "Shifts", "Checklists");
        app.Change(() =>
        {
            // Shift 5 now requires checklist template 1 for its driver.
            app.Store.List("Shifts").Children<JObject>().First(s => (int)s["ShiftId"] == 5)["ChecklistTemplates"] = new JArray(new JObject { ["TemplateId"] = 1, ["RequiredForDriver"] = true });
            // Marking employee 114 as a no show means the required driver checklist is not counted
            // as missing for that employee.
            Stored(402)["Employees"].First(e => (int)e["ShiftEmployeeId"] == 114)["NoShow"] = true;
            // Moving checklist 2 onto shift 5 brings in a submitted inspection that the office has
            // not yet approved.
            app.Find(2)["ShiftId"] = 5;   // a submitted yard inspection the office has not approved
        });
        await OpenYesterdaysDocket();
        await app.Tap("SignOff");
        await app.Tap("Send for Approval");
        // `?.` and `?? ""` turn a missing prompt into a failed `Contains` instead of a
        // `NullReferenceException`.
        Assert.Contains("Depot Yard Inspection", app.Phone.Pending?.Text ?? "");
        await app.Do("answer Ok");
        Assert.IsType<ShiftDocket>(app.Phone.CurrentPage);
    }

    [Fact]
    public async Task ADocketApprovedMeanwhileIsRefusedWithTheServersMessage()
    {
        using var kept = app.Keep("Dockets");
        await OpenYesterdaysApproval();
        // The stored docket is approved after the approval page has loaded, so the page still
        // shows it as unapproved when Approve is tapped.
        app.Change(() => Stored(402)["Approved"] = true);
        await app.Tap("Sign Off");
        await app.Do($"type {Below("Approved By", "entry")} Karen Lee", "toggle " + Below("Comments", "checkbox"));
        await app.Do($"type {Below("Signature Not Available Reason", "entry")} Gloves on.");
        await app.Tap("Approve");
        await app.Do("answer Yes");

        Assert.Contains("This docket has already been approved.", app.Phone.Screen);
        // The refused approval leaves the view model unapproved. The stored docket keeps no
        // approver, because the setup helper removed that field.
        Assert.False(Docket.Approved);
        Assert.Null(Stored(402)["ApprovedBy"]);
    }
}
