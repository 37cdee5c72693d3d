using DeviceHost;
using DorraNor.ViewModels.Checklist;
using Newtonsoft.Json.Linq;
using SkiaSharp;

namespace DorraNor.Tests;

/// <summary>Steps the checklist tests share: where a checklist starts, what the server keeps of it.</summary>
static class Checklists
{
    // The icons of a checklist row's buttons.
    public const string Edit = "\U000F03EB", Delete = "\U000F01B4", Report = "\U000F01D9", Reload = "\U000F1377";

    /// <summary>The number of the first usable element (holding what) below the line that holds label.</summary>
    public static int After(this Phone phone, string label, string what = "")
    {
        // The screen is scanned one line at a time, because element numbers and labels sit on
        // separate lines.
        var lines = phone.Screen.Split('\n');
        for (var i = Array.FindIndex(lines, l => l.Contains(label)) + 1; i < lines.Length; i++)
            if (lines[i].Trim().Split(". ", 2) is [var n, var rest] && int.TryParse(n, out var number) && rest.Contains(what))
                return number;
        // With the default empty what, any numbered line after the label matches, so this is
        // reached only when there is no numbered line below it that holds what.
        throw new ArgumentException($"nothing usable after '{label}'");
    }

    /// <summary>The number of the last usable element whose line holds text (the newest row of a list).</summary>
    public static int Last(this Phone phone, string text) =>
        phone.Screen.Split('\n').Select(l => l.Trim().Split(". ", 2)).Where(p => p.Length == 2 && p[1].Contains(text)).Select(p => int.Parse(p[0])).Last();

    /// <summary>
    /// The last Report icon belongs to the newest row; the test then answers the sheet of actions
    /// the tap opens (View, View in external app, Download).
    /// </summary>
    public static Task TapReport(this AppFixture app) => app.Do($"tap {app.Phone.Last(Report)}");

    /// <summary>
    /// This gives null once the server no longer has the checklist, which is what the delete tests
    /// assert.
    /// </summary>
    public static JObject Find(this AppFixture app, int id) => app.Store.Data["Checklists"].Children<JObject>().FirstOrDefault(c => (int)c["ChecklistId"] == id);

    /// <summary>
    /// The path walks the answers of every section; First throws when no answer has that question
    /// id.
    /// </summary>
    public static JToken Answer(this JObject checklist, int questionId) =>
        checklist.SelectTokens("Sections[*].Answers[*]").First(a => (int)a["ChecklistQuestionId"] == questionId);

    /// <summary>
    /// The cast throws unless the current page is bound to a checklist entry, so call this only
    /// while the checklist page is shown.
    /// </summary>
    public static ChecklistEntryViewModel Entry(this AppFixture app) => (ChecklistEntryViewModel)app.Phone.CurrentPage.BindingContext;

    /// <summary>Logs in as John Smith and starts a Site Hazard Assessment from the details of his first shift, which he supervises.</summary>
    public static async Task<int> StartShiftChecklist(this AppFixture app)
    {
        await app.LogIn();
        await app.Tap("Details");
        await app.Tap("Checklists");
        await app.Tap("Add Checklist");
        // The template is picked only after the Checklists and Add Checklist taps have opened the
        // picker.
        await app.Do($"pick {app.Phone.Find("-Select Template-")} 1");
        await app.Tap("[button] Start");
        // The entry view model's ChecklistId is the server's id, so Find can look up what the
        // server saved.
        return app.Entry().ChecklistId;
    }

    /// <summary>Starts a non-shift Pre-Start Vehicle Check at the Sydney depot from the Non-Shift Checklists page.</summary>
    public static async Task<int> StartPreStartCheck(this AppFixture app)
    {
        await app.LogIn();
        await app.Do("open Non-Shift Checklists");
        await app.Tap("Add New Non Shift Checklist");
        // The depot is picked before the template, because the templates on offer depend on the
        // depot.
        await app.Do($"pick {app.Phone.Find("-Select Depot-")} Sydney Depot", $"pick {app.Phone.Find("-Select Template-")} Pre-Start Vehicle Check");
        await app.Tap("[button] Start");
        // The template suits a shift too: with a shift today the app asks first.
        await app.Do("answer Continue with Non-Shift Checklist");
        // Tests read the new checklist's id from the entry page only after the prompt is answered.
        return app.Entry().ChecklistId;
    }

    /// <summary>A 200 by 150 JPEG photo on the phone's disk, made at run time.</summary>
    public static string Photo()
    {
        // A new GUID in each file name keeps photos from one run or test from overwriting each
        // other.
        var path = Path.Combine(Path.GetTempPath(), $"checklist-photo-{Guid.NewGuid():N}.jpg");
        // At 200 by 150, the 40 by 30 kept image that the photo test expects is exactly a fifth of
        // each side.
        using var bitmap = new SKBitmap(200, 150);
        using (var canvas = new SKCanvas(bitmap))
            canvas.Clear(SKColors.SkyBlue);
        using var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
        File.WriteAllBytes(path, data.ToArray());
        return path;
    }
}

/// <summary>
/// These tests share the "App" fixture, so they run one at a time with the other app tests against
/// the same server data.
/// </summary>
[Collection("App")]
public class ChecklistTests(AppFixture app)
{
    [Fact]
    public async Task AShiftChecklistIsEditedAndDeletedFromShiftDetails()
    {
        var id = await app.StartShiftChecklist();
        await app.Tap("Save & Close");
        Assert.Contains("== Shift Details ==", app.Phone.Screen);

        // The last Edit icon is the newest row, the checklist just saved.
        await app.Do($"tap {app.Phone.Last(Checklists.Edit)}");
        Assert.Equal(id, app.Entry().ChecklistId);
        await app.Do("back");
        await app.Do($"tap {app.Phone.Last(Checklists.Delete)}");
        // Yes confirms the delete prompt; without it nothing is deleted.
        await app.Do("answer Yes");

        Assert.Null(app.Find(id));
    }

    [Fact]
    public async Task AnswersOfEachTypeAreSavedAndAnAnswerCleared()
    {
        var id = await app.StartPreStartCheck();
        var phone = app.Phone;
        // After with a second argument skips to the element that holds that text, such as the time
        // picker or the Yes choice.
        await app.Do($"type {phone.After("Registration")} ABC-987", $"type {phone.After("Odometer")} 40500",
            $"pick {phone.After("Check time", "time")} 07:45", $"toggle {phone.After("Tyres")}", $"toggle {phone.After("Defects found", "Yes")}");
        await app.Do($"type {phone.After("Describe the defects")} Cracked mirror");
        await app.Tap("Equipment");
        await app.Do($"toggle {phone.After("Equipment on board")}", $"pick {phone.After("Fuel level")} Half");
        // D5 pads the id to five digits, so an id of 42 shows as "00042-".
        Assert.Contains($"{id:D5}-", phone.Screen);
        await app.Tap("Vehicle");
        // The picker takes an ISO date, and the server is expected to keep it as day/month/year,
        // 05/01/2026.
        await app.Do($"pick {phone.After("Check date", "date")} 2026-01-05");
        await app.Tap("Save");

        // Questions 101 to 109 are, in order, registration, odometer, check date, check time,
        // tyres, defects found, description, equipment and fuel level, as the assertions below
        // read them.
        var kept = app.Find(id);
        Assert.Equal("05/01/2026", (string)kept.Answer(103)["Answer"]);
        // Clear empties the date, and the next Save stores a null answer.
        await app.Do($"tap {phone.After("Check date", "Clear")}");
        await app.Tap("Save");
        kept = app.Find(id);
        Assert.Null((string)kept.Answer(103)["Answer"]);
        Assert.Equal("ABC-987", (string)kept.Answer(101)["Answer"]);
        Assert.Equal("40500", (string)kept.Answer(102)["Answer"]);
        Assert.Equal("07:45", (string)kept.Answer(104)["Answer"]);
        Assert.Equal("1", (string)kept.Answer(105)["Answer"]);
        // Single-choice answers keep the chosen option's id; the equipment question keeps every
        // option with a Selected flag.
        Assert.Equal(1061, (int)kept.Answer(106)["ChecklistMultiChoiceAnswerId"]);
        Assert.Equal("Cracked mirror", (string)kept.Answer(107)["Answer"]);
        Assert.Equal([1081], kept.Answer(108)["AnswerChoices"].Where(c => (bool)c["Selected"]).Select(c => (int)c["Id"]));
        Assert.Equal(1092, (int)kept.Answer(109)["ChecklistMultiChoiceAnswerId"]);
    }

    [Fact]
    public async Task AQuestionsDocumentAndDescriptionImageOpen()
    {
        await app.StartShiftChecklist();

        // View opens the question's PDF in the viewer, whose screen shows the text it can read
        // from the file.
        await app.Do($"tap {app.Phone.After("checklist-tgs.pdf", "View")}");
        Assert.Contains("Traffic Guidance Scheme", app.Phone.Screen);
        await app.Do("back");
        await app.Do($"tap {app.Phone.After("Set up as the scheme shows")}");
        // The description image opens on a page whose header is ImageViewer.
        Assert.Contains("== ImageViewer ==", app.Phone.Screen);
    }

    [Fact]
    public async Task PhotosAreTakenPickedViewedDeletedAndKeptOnTheAnswerAtAFifthOfTheirSize()
    {
        var id = await app.StartPreStartCheck();
        var phone = app.Phone;
        await app.Do($"toggle {phone.After("Defects found", "Yes")}");
        // The first [tap] element below the instruction is answered with a path to a generated
        // JPEG.
        await app.Do($"tap {phone.After("Take a photo of each defect.", "[tap]")}", $"answer {Checklists.Photo()}");
        // The element numbered one after that is the second way to add a photo, answered the same
        // way.
        await app.Do($"tap {phone.After("Take a photo of each defect.", "[tap]") + 1}", $"answer {Checklists.Photo()}");
        Assert.Contains("2 taken", phone.Screen);
        // Each photo reaches the server's uploads straight away, before the checklist is saved.
        Assert.Equal(2, app.Store.Data["ChecklistUploads"].Count(u => (int?)u["ChecklistId"] == id));

        // This opens one of the photos, whose page offers Delete and Close.
        await app.Do($"tap {phone.After("required", "[tap]")}");
        await app.Tap("Delete");
        await app.Do("answer Yes");
        await app.Tap("[button] Close");
        Assert.Contains("1 taken", phone.Screen);
        await app.Tap("Save");

        var photo = app.Find(id).Answer(107)["Photos"].Single();
        // Only one upload is left, so deleting the photo removed its upload as well.
        var upload = Assert.Single(app.Store.Data["ChecklistUploads"], u => (int?)u["ChecklistId"] == id);
        Assert.Equal((string)photo["FileName"], (string)upload["FileName"]);
        using var image = SKBitmap.Decode((byte[])upload["Content"]);
        // 200 by 150 divided by five on each side gives 40 by 30.
        Assert.Equal((40, 30), (image.Width, image.Height));
    }

    [Fact]
    public async Task AnImageIsDrawnOnAndASignatureSigned()
    {
        var id = await app.StartShiftChecklist();
        var phone = app.Phone;
        // The site plan question opens a drawing page with a [canvas] element.
        await app.Do($"tap {phone.After("site plan *")}");
        // Points are given as x,y pairs, so this stroke runs through three points.
        await app.Do($"draw {phone.Find("[canvas]")} 10,10 120,90 200,40");
        await app.Tap("Update");
        await app.Tap("Supervisor sign-off");
        // The signature question takes a typed name; tapping the area below it opens the signature
        // pad.
        await app.Do($"type {phone.After("Supervisor signature")} Pat Lee", $"tap {phone.After("Printed name here")}");
        await app.Do($"draw {phone.Find("[drawing]")} 10,10 50,80 120,30");
        await app.Do($"tap {phone.After("[drawing]", "Save")}");
        await app.Tap("Save");

        var kept = app.Find(id);
        // The file name is the last segment of the drawing's storage URL, and it must match one of
        // the uploads.
        var drawing = ((string)kept.Answer(202)["DrawingStorageUrl"]).Split('/').Last();
        Assert.Contains(app.Store.Data["ChecklistUploads"], u => (string)u["FileName"] == drawing);
        Assert.Equal("Pat Lee", (string)kept.Answer(210)["Answer"]);
        // AnswerBinary holds the signature as image bytes that SkiaSharp can decode.
        Assert.NotNull(SKBitmap.Decode((byte[])kept.Answer(210)["AnswerBinary"]));
    }

    [Fact]
    public async Task ARepeatableSectionIsAddedAndDeletedOnlyACopyCanBeDeletedAndAnUnsavedCopyGoesWithoutTheServer()
    {
        var id = await app.StartShiftChecklist();
        await app.Tap("Hazard");
        // The first Hazard section has no Delete button; only an added copy does.
        Assert.DoesNotContain("[button] Delete", app.Phone.Screen);
        await app.Tap("Add");
        await app.Tap("Delete");
        await app.Do("answer Yes");
        // This copy was never saved, so deleting it only has to take it off the screen.
        Assert.DoesNotContain("Hazard 2", app.Phone.Screen);

        await app.Tap("Add");
        await app.Do($"type {app.Phone.After("Hazard *")} Wet road", $"tap {app.Phone.Find("Save")}");
        // After Save, the server holds two sections from template section 22, the original and its
        // copy.
        Assert.Equal(2, app.Find(id)["Sections"].Count(s => (int)s["ChecklistTemplateSectionId"] == 22));
        await app.Tap("Delete");
        await app.Do("answer Yes");
        Assert.DoesNotContain("Hazard 2", app.Phone.Screen);
        // Deleting the saved copy leaves the server with just the original section.
        Assert.Single(app.Find(id)["Sections"], s => (int)s["ChecklistTemplateSectionId"] == 22);
    }

    [Fact]
    public async Task ASubmittedShiftChecklistShowsOnShiftDetailsWithItsReport()
    {
        var id = await app.StartShiftChecklist();
        var phone = app.Phone;
        await app.Do($"toggle {phone.After("Night works", "No")}");
        await app.Tap("Hazard");
        await app.Do($"type {phone.After("Hazard *")} Wet road", $"pick {phone.After("Risk")} High");
        await app.Tap("Supervisor sign-off");
        await app.Do($"tap {phone.After("Printed name here")}");
        await app.Do($"draw {phone.Find("[drawing]")} 10,10 50,80", $"tap {phone.After("[drawing]", "Save")}");
        // The drawing is required too: the server turns the checklist down without it.
        await app.Tap("Submit");
        // The refusal names the section and the question text of each missing required answer.
        Assert.Contains("required questions have no answer: Site set-up: Mark the work zone on the site plan.", phone.Screen);
        await app.Tap("Site set-up");
        await app.Do($"tap {phone.After("site plan *")}");
        await app.Do($"draw {phone.Find("[canvas]")} 10,10 120,90", $"tap {phone.Find("Update")}");
        // The second Submit succeeds and returns to Shift Details.
        await app.Tap("Submit");

        Assert.Contains("== Shift Details ==", phone.Screen);
        Assert.Equal("Submitted", (string)app.Find(id)["Status"]);
        await app.TapReport();
        // View opens the report on a page whose header is PDFViewer.
        await app.Do("answer View");
        Assert.Contains("== PDFViewer ==", phone.Screen);
        await app.Do("back");
        await app.TapReport();
        await app.Do("answer Download");
        // Download saves the report into the file saver's folder as Checklist-{id}.pdf.
        Assert.True(File.Exists(Path.Combine(CommunityToolkit.Maui.Storage.FileSaver.Folder, $"Checklist-{id}.pdf")));
    }

    [Fact]
    public async Task SubmittingChecksRequiredNumberAndDateAnswersAndRequiredPhotos()
    {
        var id = await app.StartPreStartCheck();
        var phone = app.Phone;
        // 1000000 is one above the odometer's 999999 maximum; the date is cleared and Defects
        // found set to Yes with no description.
        await app.Do($"type {phone.After("Odometer")} 1000000", $"tap {phone.After("Check date", "Clear")}", $"toggle {phone.After("Defects found", "Yes")}");
        await app.Tap("Submit");

        // Every error shows at once, on the tab that holds its question.
        Assert.Contains("Validation failed.", phone.Screen);
        Assert.Contains("Odometer must be between 0 and 999999 km.", phone.Screen);
        Assert.Contains("Answer is required.", phone.Screen);
        await app.Tap("Equipment");
        // The equipment errors show only after switching to that tab.
        Assert.Contains("Selection of at least one option is required.", phone.Screen);
        Assert.Contains("Item selection is required.", phone.Screen);
        // A failed submit leaves the checklist in progress on the server.
        Assert.Equal("InProgress", (string)app.Find(id)["Status"]);

        await app.Tap("Vehicle");
        await app.Do($"type {phone.After("Odometer")} 40500", $"pick {phone.After("Check date", "date")} 2026-01-05",
            $"type {phone.After("Describe the defects")} Cracked mirror");
        await app.Tap("Submit");
        // With the answers fixed, the photo minimum on the defects question still blocks the
        // submit.
        Assert.Contains("Minimum 1 photos are required.", phone.Screen);
        Assert.Equal("InProgress", (string)app.Find(id)["Status"]);
    }
}

/// <summary>
/// These tests work on the Non-Shift Checklists page and share the "App" fixture with the other app
/// tests.
/// </summary>
[Collection("App")]
public class GeneralChecklistTests(AppFixture app)
{
    /// <summary>
    /// The cast only holds while the Non-Shift Checklists page is the current page.
    /// </summary>
    GeneralChecklistViewModel List => (GeneralChecklistViewModel)app.Phone.CurrentPage.BindingContext;

    [Fact]
    public async Task TodaysChecklistsShowAndAReloadBringsAMissingReport()
    {
        // Anna Miller's yard inspection was submitted today; its report was not made yet.
        await app.LogIn("amiller", "field456");
        await app.Do("open Non-Shift Checklists");
        Assert.Contains("Depot Yard Inspection", app.Phone.Screen);
        // The list says a report is missing until it is reloaded.
        Assert.Contains("Please tap refresh icon for missing checklist report.", app.Phone.Screen);

        await app.Tap(Checklists.Reload);
        Assert.DoesNotContain("Please tap refresh icon", app.Phone.Screen);
        // Checklist 4 is the yard inspection; after the reload it offers its report for download.
        Assert.True(List.ChecklistItems.Single(c => c.ChecklistId == 4).CanDownloadChecklistReport);
    }

    [Fact]
    public async Task ACompanyWithNoDepotsStartsAChecklistWithoutOne()
    {
        // All three keys are kept, because this test empties the depots, edits template 3 and
        // creates a checklist.
        using var kept = app.Keep("Depots", "ChecklistTemplates", "Checklists");
        app.Change(() =>
        {
            // With no depots, template 3's depot list is also emptied so that it is still offered.
            app.Store.Data["Depots"] = new JArray();
            app.Store.Data["ChecklistTemplates"].First(t => (int)t["ChecklistTemplateId"] == 3)["DepotIds"] = new JArray();
        });
        await app.LogIn();
        await app.Do("open Non-Shift Checklists");
        await app.Tap("Add New Non Shift Checklist");
        await app.Do($"pick {app.Phone.Find("-Select Template-")} Depot Yard Inspection");
        await app.Tap("[button] Start");

        Assert.Contains("== Checklist ==", app.Phone.Screen);
        // The server keeps a JSON null DepotId for a checklist started without a depot.
        Assert.Equal(JTokenType.Null, app.Find(app.Entry().ChecklistId)["DepotId"].Type);
    }

    [Fact]
    public async Task ANewChecklistStartsAtADepotFromATemplateOrIsCancelledEachDepotHasItsTemplatesAndAStartNeedsOne()
    {
        await app.LogIn();
        await app.Do("open Non-Shift Checklists");
        await app.Tap("Add New Non Shift Checklist");
        var count = app.Store.Data["Checklists"].Count();
        // Start without a template shows an error, and the unchanged count shows that no checklist
        // was created.
        await app.Tap("[button] Start");
        Assert.Contains("Checklist template is required.", app.Phone.Screen);
        Assert.Equal(count, app.Store.Data["Checklists"].Count());
        await app.Do($"pick {app.Phone.Find("-Select Depot-")} Wollongong Depot");
        // Wollongong Depot offers only the Pre-Start template.
        Assert.Equal(["Pre-Start Vehicle Check"], List.ChecklistTemplates.Select(t => t.Text));
        await app.Tap("Cancel");

        await app.Tap("Add New Non Shift Checklist");
        await app.Do($"pick {app.Phone.Find("-Select Depot-")} Sydney Depot");
        Assert.Equal(["Pre-Start Vehicle Check", "Depot Yard Inspection"], List.ChecklistTemplates.Select(t => t.Text));
        await app.Do($"pick {app.Phone.Find("-Select Template-")} Depot Yard Inspection");
        await app.Tap("[button] Start");

        Assert.Contains("== Checklist ==", app.Phone.Screen);
        var kept = app.Find(app.Entry().ChecklistId);
        // Sydney Depot is depot 1, and John Smith is employee 1, as his Profile shows.
        Assert.Equal((3, 1, 1), ((int)kept["TemplateId"], (int)kept["DepotId"], (int)kept["CreatedByEmployeeId"]));
        // A non-shift checklist has a null ShiftId on the server.
        Assert.Equal(JTokenType.Null, kept["ShiftId"].Type);
    }

    [Fact]
    public async Task AChecklistIsEditedAndDeleted()
    {
        var id = await app.StartPreStartCheck();
        await app.Tap("Save & Close");
        // Newest first by start time: before 06:10 the day's first checklist is above the new one.
        int Row(Func<ChecklistItemViewModel, bool> shown) => List.ChecklistItems.Where(shown).ToList().FindIndex(c => c.ChecklistId == id);

        // Below counts Edit icons from the page header, and Row gives the new checklist's place
        // among rows that show an Edit icon; with two such rows and the new one second, Row is 1
        // and the second icon is tapped.
        await app.Do($"tap {app.Below("==", Checklists.Edit, Row(c => c.CanEdit))}");
        Assert.Equal(id, app.Entry().ChecklistId);
        await app.Do("back");
        // Delete gets its own index, because the rows that can be deleted need not match the rows
        // that can be edited.
        await app.Do($"tap {app.Below("==", Checklists.Delete, Row(c => c.CanDelete))}");
        await app.Do("answer Yes");
        Assert.Null(app.Find(id));
        // The deleted checklist leaves the list's view model as well as the server.
        Assert.DoesNotContain(List.ChecklistItems, c => c.ChecklistId == id);
    }

    [Fact]
    public async Task ARefusedDeleteKeepsTheChecklistAndShowsTheServersReason()
    {
        using var kept = app.Keep("Checklists");
        var id = await app.StartPreStartCheck();
        await app.Tap("Save & Close");
        // Submitted meanwhile on another phone: this list still offers Delete.
        app.Change(() => app.Find(id)["Status"] = "Submitted");
        // The row is counted from the list as loaded before the change, which still offers Delete.
        var row = List.ChecklistItems.Where(c => c.CanDelete).ToList().FindIndex(c => c.ChecklistId == id);
        await app.Do($"tap {app.Below("==", Checklists.Delete, row)}", "answer Yes");
        // The checklist stays in the list and the server's reason is shown.
        Assert.Contains(List.ChecklistItems, c => c.ChecklistId == id);
        Assert.Contains("Pre-Start Vehicle Check has been submitted and can no longer be changed.", app.Phone.Screen);
    }

    [Fact]
    public async Task AReportIsViewedOpenedAndSaved()
    {
        // John Smith's yard inspection, submitted this morning, is the only one on his list with a report.
        await app.LogIn();
        await app.Do("open Non-Shift Checklists");
        // His only report icon belongs to checklist 2.
        await app.TapReport();
        await app.Do("answer View");
        Assert.Contains("Depot Yard Inspection - checklist 2", app.Phone.Screen);
        await app.Do("back");
        await app.TapReport();
        await app.Do("answer View in external app");
        // The external app is not opened; the device reports it in Said as "would open file" with
        // the report's name.
        Assert.Contains(app.Phone.Said, s => s.StartsWith("would open file") && s.Contains("checklist-report-2.pdf"));
        await app.TapReport();
        await app.Do("answer Download");
        // Download saves the report under its own file name, checklist-report-2.pdf.
        Assert.True(File.Exists(Path.Combine(CommunityToolkit.Maui.Storage.FileSaver.Folder, "checklist-report-2.pdf")));
    }
}
