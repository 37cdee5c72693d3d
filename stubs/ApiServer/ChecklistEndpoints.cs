// Stands in for the company's API server: the Checklist controller's endpoints. Checklists are kept in the
// data's "Checklists" list (sections and answers inside each record), built from "ChecklistTemplates"; uploaded
// photos and drawings are kept in memory ("ChecklistUploads"); reports are PDFs written from the answers.
namespace ApiServer
{
    using System.Text;
    using Newtonsoft.Json.Linq;

    public static partial class Server
    {
        static void MapChecklist(WebApplication app, Store store)
        {
            ChecklistData.Seed(store);
            // The actions answering a bool answer false when refused (the model the app reads).
            void Post(string action, Func<HttpContext, JObject, JObject, object> handler, object refusedModel = null) => MapAction(app, store, "POST", "/api/Checklist/" + action, handler, refusedModel);

            Post("GeneralChecklistModel", (ctx, me, body) =>
            {
                // The date is required; a missing or unreadable one refuses the request.
                var date = DateText.Parse(body["CurrentDate"]) ?? throw new RequestRefused("Invalid date.");
                var depots = store.List("Depots").Children<JObject>().Select(d => Phrase((int)d["Id"], (string)d["Name"])).ToList();
                // A depot is chosen for the app only when exactly one exists; otherwise null lists
                // the templates of every depot.
                var depotId = depots.Count == 1 ? (int?)depots[0]["Id"] : null;
                // EmployeeActiveShifts counts the employee's shifts that fall on the requested
                // date, placed by day offset from today, and that they have not declined.
                return new JObject
                {
                    ["Depots"] = new JArray(depots),
                    ["ChecklistTemplates"] = ChecklistData.GeneralTemplates(store, depotId),
                    ["ChecklistItems"] = new JArray(ChecklistData.GeneralItems(store, me, date).Select(c => ChecklistData.Item(store, c, (int)me["EmployeeId"], BaseUrl(ctx)))),
                    ["EmployeeActiveShifts"] = store.List("Shifts").Children<JObject>().Count(s => DateTime.Today.AddDays((int?)s["DayOffset"] ?? 0) == date.Date
                        && store.List("ShiftEmployees").Any(e => (int?)e["ShiftId"] == (int?)s["ShiftId"] && (int?)e["EmployeeId"] == (int)me["EmployeeId"] && (bool?)e["Declined"] != true)),
                };
            });
            // Unlike GeneralChecklistModel, a missing depot is refused here rather than meaning
            // all depots.
            Post("GeneralChecklistTemplates", (ctx, me, body) => ChecklistData.GeneralTemplates(store, (int?)body["Id"] ?? throw new RequestRefused("A depot is required.")));
            // A reload also makes the reports still pending of the checklists it lists.
            Post("GeneralChecklistItems", (ctx, me, body) => ChecklistData.GeneralItems(store, me, DateTime.Today).Select(c => { c.Remove("ReportPending"); return ChecklistData.Item(store, c, (int)me["EmployeeId"], BaseUrl(ctx)); }).ToList());
            Post("CreateShiftCheckList", (ctx, me, body) =>
            {
                var template = ChecklistData.Template(store, (int?)body["ChecklistTemplateId"]) ?? throw new RequestRefused("A checklist template is required.");
                var shiftId = (int?)body["ShiftId"];
                var depotId = (int?)body["DepotId"];
                // A template may be both general and shift. Without a shift it must be general and
                // apply to the depot; with one it must be a shift template.
                if (shiftId == null && !((bool?)template["GeneralTemplate"] == true && ChecklistData.AppliesTo(template, depotId)))
                    throw new RequestRefused($"{template["Title"]} is not available as a non-shift checklist for this depot.");
                if (shiftId != null && (bool?)template["ShiftTemplate"] != true)
                    throw new RequestRefused($"{template["Title"]} is not a shift checklist.");
                // A missing or unreadable start time means now.
                var start = DateText.Parse(body["StartDateTime"]) ?? DateTime.Now;
                var checklist = new JObject
                {
                    ["ChecklistId"] = store.NextId("Checklists", "ChecklistId"),
                    ["ShiftId"] = shiftId,
                    ["DepotId"] = depotId,
                    ["TemplateId"] = template["ChecklistTemplateId"],
                    ["Name"] = template["Title"],
                    ["Status"] = "InProgress",
                    ["CreatedByEmployeeId"] = me["EmployeeId"],
                    ["CreatedDateTime"] = start,
                    ["StartDateTime"] = DateText.Text(start),
                };
                store.List("Checklists").Add(checklist);
                // The record is already in the list when its sections are made, so the IDs that
                // AddSections takes count this checklist too.
                ChecklistData.AddSections(store, checklist, start);
                return ChecklistData.Item(store, checklist, (int)me["EmployeeId"], BaseUrl(ctx));
            });
            Post("DeleteChecklist", (ctx, me, body) =>
            {
                var checklist = ChecklistData.Editable(store, (int?)body["Id"]);
                // Only uploads tied to this checklist go; drawing uploads carry no checklist and
                // stay. ToList copies the matches first, so removing them does not alter the list
                // being walked.
                store.List("ChecklistUploads").Where(u => (int?)u["ChecklistId"] == (int)checklist["ChecklistId"]).ToList().ForEach(u => u.Remove());
                checklist.Remove();
                return true;
            }, false);
            Post("GetChecklist", (ctx, me, body) => ChecklistData.Entry(store, ChecklistData.Find(store, (int?)body["ChecklistId"]), BaseUrl(ctx)));
            Post("SaveCheckList", (ctx, me, body) =>
            {
                var checklist = ChecklistData.Editable(store, (int?)body["ChecklistId"]);
                // When no sections are sent, nothing changes but the section numbering.
                ChecklistData.Save(store, checklist, body["CheckListSections"] as JArray ?? new JArray(), (int)me["EmployeeId"]);
                return ChecklistData.Entry(store, checklist, BaseUrl(ctx));
            });
            Post("SubmitCheckList", (ctx, me, body) =>
            {
                var checklist = ChecklistData.Editable(store, (int?)body["ChecklistId"]);
                var missing = ChecklistData.MissingAnswers(store, checklist);
                // The message is kept on the record before the refusal, so GetChecklist shows it
                // as ChecklistSubmitErrorMessage. A later successful submit sets it back to null.
                checklist["SubmitError"] = missing.Count == 0 ? null : "The following required questions have no answer: " + string.Join("; ", missing) + ".";
                if (missing.Count > 0)
                    throw new RequestRefused((string)checklist["SubmitError"]);
                checklist["Status"] = "Submitted";
                // A missing or unreadable finish time means now.
                checklist["FinishDateTime"] = DateText.Text(DateText.Parse(body["FinishDateTime"]) ?? DateTime.Now);
                // Each location field is copied as sent, so one the app leaves out is cleared.
                foreach (var key in new[] { "Latitude", "Longitude", "Address" })
                    checklist[key] = body[key];
                return true;
            }, false);
            Post("DeleteChecklistSection", (ctx, me, body) =>
            {
                var sectionId = (int?)body["ChecklistSectionId"];
                // The section is looked up across every checklist by its own ID.
                var checklist = ChecklistData.Checklists(store).FirstOrDefault(c => c["Sections"].Any(s => (int?)s["ChecklistSectionId"] == sectionId)) ?? throw new RequestRefused("Section not found.");
                // Called only for its check, which refuses changes to a submitted checklist.
                ChecklistData.Editable(store, (int)checklist["ChecklistId"]);
                var section = checklist["Sections"].First(s => (int?)s["ChecklistSectionId"] == sectionId);
                var copies = checklist["Sections"].Where(s => (int)s["ChecklistTemplateSectionId"] == (int)section["ChecklistTemplateSectionId"]).ToList();
                // A section must keep at least one copy.
                if (copies.Count < 2)
                    throw new RequestRefused($"The only copy of section {section["SectionText"]} cannot be deleted.");
                section.Remove();
                copies.Remove(section);
                // The remaining copies are numbered again from 1. For example, deleting copy 2 of
                // 3 leaves copies 1 and 2, and a lone remaining copy gets no MultiNumber.
                for (var i = 0; i < copies.Count; i++)
                    copies[i]["MultiNumber"] = copies.Count > 1 ? i + 1 : null;
                ChecklistData.Renumber(checklist);
                return true;
            }, false);
            Post("DeleteChecklistPhoto", (ctx, me, body) =>
            {
                var checklist = ChecklistData.Editable(store, (int?)body["CheckListId"]);
                var photoId = (int?)body["ChecklistPhotoId"];
                // A photo is matched by its ID, or by file name when no ID is sent.
                var photos = checklist.SelectTokens("Sections[*].Answers[*].Photos[*]")
                    .Where(p => photoId != null ? (int?)p["ChecklistPhotoId"] == photoId : (string)p["FileName"] == (string)body["FileName"]).ToList();
                // The stored upload is found by the matched photo's file name, or by the one sent
                // when no answer lists it.
                var fileName = photos.Select(p => (string)p["FileName"]).FirstOrDefault() ?? (string)body["FileName"];
                var uploads = store.List("ChecklistUploads").Where(u => (string)u["FileName"] == fileName && (int?)u["ChecklistId"] == (int)checklist["ChecklistId"]).ToList();
                // The request is refused only when neither an answer's photo nor a stored upload
                // matches. Otherwise whichever were found are removed.
                if (photos.Count == 0 && uploads.Count == 0)
                    throw new RequestRefused("Photo not found.");
                photos.Concat(uploads).ToList().ForEach(p => p.Remove());
                return true;
            }, false);
            Post("UploadChecklistPhoto", (ctx, me, body) =>
            {
                // The checklist ID comes from the multipart form, not the JSON body. A missing or
                // non-numeric value is passed on as null.
                var checklist = ChecklistData.Editable(store, int.TryParse(ctx.Request.Form["ChecklistId"], out var id) ? id : null);
                return ChecklistData.Upload(store, ctx, (int)checklist["ChecklistId"], BaseUrl(ctx));
            });
            // Drawing uploads belong to no checklist, so no editable check applies and their
            // ChecklistId is null.
            Post("UploadChecklistAnswerDrawingImage", (ctx, me, body) => ChecklistData.Upload(store, ctx, null, BaseUrl(ctx)));
            Post("GetChecklistDrawingImage", (ctx, me, body) =>
            {
                // Only the file name part of the sent value is kept.
                var name = Path.GetFileName((string)body["FileName"] ?? string.Empty);
                // Answer drawings come from the in-memory uploads. A question's drawing file is
                // served only if some template question names it.
                if ((bool?)body["AnswerImage"] == true)
                    return (byte[])(store.List("ChecklistUploads").FirstOrDefault(u => (string)u["FileName"] == name)?["Content"] ?? throw new RequestRefused("Drawing image not found."));
                if (!ChecklistData.Questions(store).Any(q => (string)q["QuestionDrawingFile"] == name))
                    throw new RequestRefused("Drawing image not found.");
                return File.ReadAllBytes(store.FilePath(name));
            });
            Post("DownloadChecklistQuestionDocument", (ctx, me, body) =>
            {
                var question = ChecklistData.Question(store, (int?)body["DocumentRecord"]?["Id"]);
                // The document is sent only when the name the app gives matches the question's own
                // file.
                if (question == null || string.IsNullOrEmpty((string)question["DocumentFileName"]) || (string)question["DocumentFileName"] != (string)body["DocumentName"])
                    throw new RequestRefused("Document not found.");
                return File.ReadAllBytes(store.FilePath((string)question["DocumentFileName"]));
            });
            Post("DownloadChecklistDocument", (ctx, me, body) => ChecklistData.Report(store, ChecklistData.Find(store, (int?)body["DocumentRecord"]?["Id"])));

            // The addresses the app loads images from answer too: a question's description image and uploaded photos.
            app.MapGet("/files/checklist-{name}", async ctx =>
            {
                var path = store.FilePath("checklist-" + ctx.Request.RouteValues["name"]);
                await ChecklistData.Send(ctx, path, File.Exists(path) ? File.ReadAllBytes(path) : null);
            });
            app.MapGet("/files/uploads/{name}", async ctx =>
            {
                byte[] bytes;
                lock (store)
                    bytes = (byte[])store.List("ChecklistUploads").FirstOrDefault(u => (string)u["FileName"] == (string)ctx.Request.RouteValues["name"])?["Content"];
                // The content type is chosen from the name's extension.
                await ChecklistData.Send(ctx, (string)ctx.Request.RouteValues["name"], bytes);
            });
        }
    }

    public static class ChecklistData
    {
        // The app's answer types (RennoNia.Models.Enums.DataTypes).
        const int Text = 1, TextMultiLine = 2, Number = 3, Date = 4, Time = 5, Tickbox = 6, MultiSelect = 7, OptionButtons = 8, DropDownList = 9, Signature = 10, Drawing = 11, UniqueId = 12;

        public static IEnumerable<JObject> Checklists(Store store) => store.List("Checklists").Children<JObject>();

        public static IEnumerable<JObject> Templates(Store store) => store.List("ChecklistTemplates").Children<JObject>();

        public static JObject Template(Store store, int? id) => store.Row("ChecklistTemplates", "ChecklistTemplateId", id);

        public static IEnumerable<JObject> Questions(Store store) => Templates(store).SelectMany(t => t.SelectTokens("Sections[*].Questions[*]")).Cast<JObject>();

        public static JObject Question(Store store, int? id) => Questions(store).FirstOrDefault(q => (int)q["ChecklistQuestionId"] == id);

        public static JObject Find(Store store, int? id) => store.Row("Checklists", "ChecklistId", id) ?? throw new RequestRefused("Checklist not found.");

        public static bool Submitted(JObject checklist) => (string)checklist["Status"] == "Submitted";

        /// <summary>
        /// Every request that changes a checklist goes through this, so submitted checklists are
        /// never altered by them.
        /// </summary>
        public static JObject Editable(Store store, int? id)
        {
            var checklist = Find(store, id);
            return Submitted(checklist) ? throw new RequestRefused($"{checklist["Name"]} has been submitted and can no longer be changed.") : checklist;
        }

        /// <summary>
        /// A template with no DepotIds list, or an empty one, applies to every depot. A null depot
        /// matches only such templates, since no listed ID equals null.
        /// </summary>
        public static bool AppliesTo(JObject template, int? depotId) => template["DepotIds"] is not JArray depots || !depots.Any() || depots.Any(d => (int)d == depotId);

        /// <summary>Non-shift templates for a depot (all depots when none is given); Selected marks those a shift can take too.</summary>
        public static JArray GeneralTemplates(Store store, int? depotId) => new(Templates(store)
            .Where(t => (bool?)t["GeneralTemplate"] == true && (depotId == null || AppliesTo(t, depotId)))
            .Select(t => { var item = Server.Phrase((int)t["ChecklistTemplateId"], (string)t["Title"]); item["Selected"] = (bool?)t["ShiftTemplate"] == true; return item; }));

        /// <summary>The employee's non-shift checklists started on the date, and those still in progress.</summary>
        public static IEnumerable<JObject> GeneralItems(Store store, JObject employee, DateTime date) => Checklists(store)
            .Where(c => (int?)c["CreatedByEmployeeId"] == (int)employee["EmployeeId"] && c["ShiftId"]?.Type is null or JTokenType.Null
                && (!Submitted(c) || ((DateTime)c["CreatedDateTime"]).Date == date.Date))
            .OrderByDescending(c => (DateTime)c["CreatedDateTime"]).ThenByDescending(c => (int)c["ChecklistId"]);

        /// <summary>
        /// A ChecklistItemModel row for a checklist record. The app takes only the report's file name from its URL (it
        /// downloads the report by the checklist's record): a shift checklist's is Checklist-{id}.pdf.
        /// </summary>
        public static JObject Item(Store store, JObject checklist, int employeeId, string baseUrl)
        {
            // A report is offered only once the checklist is submitted and not marked
            // ReportPending.
            var report = Submitted(checklist) && (bool?)checklist["ReportPending"] != true;
            // For checklist 12, a shift checklist gives Checklist-12.pdf and any other gives
            // checklist-report-12.pdf.
            var reportName = $"{(checklist["ShiftId"]?.Type == JTokenType.Integer ? "Checklist-" : "checklist-report-")}{checklist["ChecklistId"]}.pdf";
            return new JObject
            {
                ["Checklist"] = Server.Item(checklist["ChecklistId"], (string)checklist["Name"], "Checklist"),
                ["ChecklistId"] = checklist["ChecklistId"],
                ["ChecklistTemplateId"] = checklist["TemplateId"],
                ["ChecklistTemplateTitle"] = checklist["Name"],
                ["ShiftId"] = checklist["ShiftId"],
                ["StartDateTime"] = checklist["StartDateTime"],
                ["FinishDateTime"] = checklist["FinishDateTime"],
                ["Remarks"] = checklist["Remarks"],
                ["ChecklistReportFileName"] = report ? $"{checklist["Name"]} {checklist["ChecklistId"]}.pdf" : null,
                ["ChecklistReportURL"] = report ? $"{baseUrl}/files/{reportName}" : null,
                ["HasTCEditableSections"] = checklist["Sections"].Any(s => (bool?)s["EditableByTC"] == true),
                ["CreatedByEmployeeId"] = checklist["CreatedByEmployeeId"],
                ["CreatedByEmployeeName"] = store.EmployeeName(checklist["CreatedByEmployeeId"]),
                ["CreatedByMe"] = (int?)checklist["CreatedByEmployeeId"] == employeeId,
                ["ApprovalRequired"] = (bool?)Template(store, (int?)checklist["TemplateId"])?["ApprovalRequired"] ?? false,
                ["Approved"] = (bool?)checklist["Approved"] ?? false,
            };
        }

        /// <summary>The ChecklistEntryModel of a checklist: its sections with answers, question images and choices marked.</summary>
        public static JObject Entry(Store store, JObject checklist, string baseUrl)
        {
            // Works on a copy, so the URLs and Selected marks added below never reach the stored
            // record.
            var sections = (JArray)checklist["Sections"].DeepClone();
            foreach (var answer in sections.SelectTokens("[*].Answers[*]"))
            {
                var file = (string)Question(store, (int)answer["ChecklistQuestionId"])?["QuestionDrawingFile"];
                // Null when the question has no drawing file or no longer exists in any template.
                answer["QuestionDrawingStorageUrl"] = file == null ? null : $"{baseUrl}/files/{file}";
                var image = (string)Question(store, (int)answer["ChecklistQuestionId"])?["DescriptionImageFile"];
                answer["DescriptionImageUrl"] = image == null ? null : $"{baseUrl}/files/{image}";
                // Single-choice marks are worked out again from ChecklistMultiChoiceAnswerId.
                // MultiSelect keeps the marks stored on its choices.
                if ((int)answer["ChecklistAnswerTypeId"] is OptionButtons or DropDownList)
                    foreach (var choice in answer["AnswerChoices"])
                        choice["Selected"] = (int?)choice["Id"] == (int?)answer["ChecklistMultiChoiceAnswerId"];
            }
            return new JObject
            {
                ["ChecklistId"] = checklist["ChecklistId"],
                ["ShiftId"] = checklist["ShiftId"],
                ["ChecklistTemplateId"] = checklist["TemplateId"],
                ["ChecklistTemplateTitle"] = checklist["Name"],
                ["StartDateTime"] = checklist["StartDateTime"],
                ["CreatedByEmployeeID"] = checklist["CreatedByEmployeeId"],
                ["CreatedByEmployeeName"] = store.EmployeeName(checklist["CreatedByEmployeeId"]),
                ["CheckListSections"] = sections,
                ["ChecklistSubmitErrorMessage"] = checklist["SubmitError"],
            };
        }

        /// <summary>
        /// Takes the highest value of the field at any depth across all checklists, plus 1, so IDs
        /// are unique store-wide. A null counts as 0 and no values give 1; for example, IDs 3 and 7
        /// give 8. Deleting the record with the highest ID frees that ID again.
        /// </summary>
        static int NextId(Store store, string field) => store.List("Checklists").SelectTokens("$.." + field).Select(t => (int?)t ?? 0).DefaultIfEmpty(0).Max() + 1;

        /// <summary>Dates of the checklists in the data are days from today; their sections are made from the template.</summary>
        public static void Seed(Store store)
        {
            // Only records without Sections are built, so running this again leaves built
            // checklists alone.
            foreach (var checklist in Checklists(store).Where(c => c["Sections"] == null))
            {
                var start = DateText.FromOffset(checklist["DayOffset"], checklist["Time"]);
                checklist["CreatedDateTime"] = start;
                checklist["StartDateTime"] = DateText.Text(start);
                if (Submitted(checklist))
                    checklist["FinishDateTime"] = DateText.Text(start.AddMinutes(30));
                AddSections(store, checklist, start);
                foreach (var answer in checklist.SelectTokens("Sections[*].Answers[*]"))
                {
                    // Seed answers are keyed by the question ID as text.
                    var value = checklist["Answers"]?[(string)answer["ChecklistQuestionId"]];
                    if (value == null)
                        continue;
                    // For single-choice types the seed value is a choice ID. For MultiSelect it is
                    // an array of choice IDs, and for other types it is the answer itself.
                    if ((int)answer["ChecklistAnswerTypeId"] is OptionButtons or DropDownList)
                        answer["ChecklistMultiChoiceAnswerId"] = value;
                    else if ((int)answer["ChecklistAnswerTypeId"] == MultiSelect)
                        foreach (var choice in answer["AnswerChoices"])
                            choice["Selected"] = value.Any(v => (int)v == (int)choice["Id"]);
                    else
                        answer["Answer"] = value;
                }
                // Removed once applied, so the record holds answers only inside its sections.
                checklist.Remove("Answers");
            }
        }

        /// <summary>Makes the sections and answers of a new checklist from its template, defaults filled in.</summary>
        public static void AddSections(Store store, JObject checklist, DateTime start)
        {
            var sections = new JArray();
            checklist["Sections"] = sections;
            // Both IDs are read once before any row is added and then counted up, so each new
            // section and answer gets its own ID.
            int sectionId = NextId(store, "ChecklistSectionId"), answerId = NextId(store, "ChecklistAnswerId");
            foreach (JObject templateSection in Template(store, (int)checklist["TemplateId"])["Sections"])
            {
                var section = new JObject
                {
                    ["ChecklistSectionId"] = sectionId++,
                    ["ChecklistId"] = checklist["ChecklistId"],
                    ["ChecklistTemplateSectionId"] = templateSection["ChecklistTemplateSectionId"],
                    ["SectionNumber"] = sections.Count + 1,
                    ["SectionText"] = templateSection["SectionText"],
                    ["AllowMultiple"] = (bool?)templateSection["AllowMultiple"] ?? false,
                    ["MultiNumber"] = null,
                    ["VisibleQuestionId"] = templateSection["VisibleQuestionId"],
                    ["VisibleAnswerValue"] = templateSection["VisibleAnswerValue"],
                    ["EditableByTC"] = (bool?)templateSection["EditableByTC"] ?? false,
                    ["AllowMultiplePerTC"] = (bool?)templateSection["AllowMultiplePerTC"] ?? false,
                    ["CreatedByEmployeeID"] = checklist["CreatedByEmployeeId"],
                };
                var answers = new JArray();
                foreach (JObject question in templateSection["Questions"])
                {
                    var answer = new JObject
                    {
                        ["ChecklistAnswerId"] = answerId,
                        ["ChecklistSectionId"] = section["ChecklistSectionId"],
                        ["Answer"] = null,
                        ["ChecklistMultiChoiceAnswerId"] = null,
                        ["AnswerBinary"] = null,
                        ["SignaturePoints"] = null,
                        ["SortOrder"] = answers.Count + 1,
                        ["DrawingStorageUrl"] = null,
                        ["ChecklistTemplateSectionId"] = templateSection["ChecklistTemplateSectionId"],
                        ["ChecklistQuestion"] = Server.Item(question["ChecklistQuestionId"], (string)question["QuestionText"], "ChecklistQuestion"),
                        ["IsRequired"] = false, ["IsRangeRequired"] = false, ["AllowDecimal"] = false, ["AllowPhotos"] = false, ["AllowChecklistCameraRoll"] = false,
                    };
                    // The question's fields are copied over the defaults above. These copies give
                    // the answer its ChecklistAnswerTypeId, ChecklistQuestionId and QuestionText,
                    // which the lines below rely on. Choices become AnswerChoices, and the image
                    // files are kept off the answer.
                    foreach (var property in question.Properties().Where(p => p.Name is not ("Choices" or "QuestionDrawingFile" or "DescriptionImageFile")))
                        answer[property.Name] = property.Value.DeepClone();
                    answer["Photos"] = new JArray();
                    // ItemGroup keeps each section copy's choices a separate group; for example,
                    // section 14 and question 5 give "14-5".
                    answer["AnswerChoices"] = new JArray((question["Choices"] ?? new JArray()).Select(c => new JObject
                    {
                        ["Id"] = c["Id"], ["Text"] = c["Text"], ["FormattedText"] = c["Text"], ["Value"] = c["Value"], ["Selected"] = false, ["ItemGroup"] = $"{section["ChecklistSectionId"]}-{question["ChecklistQuestionId"]}",
                    }));
                    var type = (int)answer["ChecklistAnswerTypeId"];
                    var defaultValue = (string)question["DefaultValue"];
                    // A UniqueId answer is always filled and ignores DefaultValue. Checklist 42
                    // and answer 317 give "00042-00317".
                    if (type == UniqueId)
                        answer["Answer"] = $"{checklist["ChecklistId"]:D5}-{answerId:D5}";
                    else if (!string.IsNullOrEmpty(defaultValue))
                    {
                        // For Date and Time, any non-empty DefaultValue means the start's date or
                        // time, not the text itself. A single-choice default must be a choice ID,
                        // and a non-numeric one selects nothing. A MultiSelect default marks the
                        // choice whose ID equals the text.
                        if (type == Date) answer["Answer"] = DateText.Text(start, DateText.DateFormat);
                        else if (type == Time) answer["Answer"] = DateText.Text(start, DateText.TimeFormat);
                        else if (type is OptionButtons or DropDownList) answer["ChecklistMultiChoiceAnswerId"] = int.TryParse(defaultValue, out var id) ? id : null;
                        else if (type == MultiSelect) answer["AnswerChoices"].Where(c => (string)c["Id"] == defaultValue).ToList().ForEach(c => c["Selected"] = true);
                        else answer["Answer"] = defaultValue;
                    }
                    answers.Add(answer);
                    // Counted up only after the answer is added, so the UniqueId above uses the
                    // answer's own ID.
                    answerId++;
                }
                section["Answers"] = answers;
                sections.Add(section);
            }
        }

        /// <summary>Stores the sections the app sends: saved ones replace theirs, new copies of repeatable sections are added after their last copy.</summary>
        public static void Save(Store store, JObject checklist, JArray sent, int employeeId)
        {
            var sections = (JArray)checklist["Sections"];
            // Each sent section is cloned, so the stored record shares no tokens with the request
            // body.
            foreach (var section in sent.Select(s => (JObject)s.DeepClone()))
            {
                var id = (int?)section["ChecklistSectionId"];
                var templateSectionId = (int?)section["ChecklistTemplateSectionId"];
                // A section must belong to the checklist's template, or the whole request is
                // refused.
                var templateSection = Template(store, (int)checklist["TemplateId"]).SelectTokens("Sections[*]").FirstOrDefault(s => (int)s["ChecklistTemplateSectionId"] == templateSectionId)
                    ?? throw new RequestRefused($"Section {section["SectionText"]} is not part of {checklist["Name"]}.");
                section["ChecklistId"] = checklist["ChecklistId"];
                if (id != null)
                {
                    // A saved section is replaced whole, answers included. An ID that is no longer
                    // stored is refused.
                    var saved = sections.FirstOrDefault(s => (int)s["ChecklistSectionId"] == id) ?? throw new RequestRefused($"Section {section["SectionText"]} no longer exists; reload the checklist.");
                    saved.Replace(section);
                }
                else
                {
                    // A section without an ID is a new copy, allowed only when its template
                    // section may repeat.
                    if ((bool?)templateSection["AllowMultiple"] != true)
                        throw new RequestRefused($"Section {section["SectionText"]} cannot be repeated.");
                    // The copy is inserted below before the next sent section is handled, so the
                    // next NextId sees this ID.
                    section["ChecklistSectionId"] = NextId(store, "ChecklistSectionId");
                    // A new copy without a creator is credited to the employee saving it.
                    section["CreatedByEmployeeID"] = section["CreatedByEmployeeID"]?.Type is null or JTokenType.Null ? employeeId : section["CreatedByEmployeeID"];
                    var last = sections.LastOrDefault(s => (int)s["ChecklistTemplateSectionId"] == templateSectionId);
                    // A new copy goes right after the last copy of its template section, or at the
                    // end when there is none.
                    if (last == null) sections.Add(section); else last.AddAfterSelf(section);
                }
                // By this point the section sits in the checklist. So each NextId below sees the
                // answer and photo IDs just given, and no two new rows get the same ID.
                foreach (JObject answer in section["Answers"] ?? new JArray())
                {
                    answer["ChecklistSectionId"] = section["ChecklistSectionId"];
                    if ((int?)answer["ChecklistAnswerId"] == null)
                        answer["ChecklistAnswerId"] = NextId(store, "ChecklistAnswerId");
                    foreach (var photo in answer["Photos"] ?? new JArray())
                    {
                        photo["ChecklistId"] = checklist["ChecklistId"];
                        photo["ChecklistSectionId"] = section["ChecklistSectionId"];
                        photo["ChecklistAnswerId"] = answer["ChecklistAnswerId"];
                        if ((int?)photo["ChecklistPhotoId"] == null)
                            photo["ChecklistPhotoId"] = NextId(store, "ChecklistPhotoId");
                    }
                }
            }
            // Run after all inserts, so SectionNumber follows the final order.
            Renumber(checklist);
        }

        public static void Renumber(JObject checklist)
        {
            var number = 1;
            foreach (var section in checklist["Sections"])
                section["SectionNumber"] = number++;
        }

        /// <summary>The value a visibility rule compares, as the app computes it.</summary>
        static string AnswerValue(JToken answer)
        {
            var choices = answer["AnswerChoices"] ?? new JArray();
            // MultiSelect gives the Values of the selected choices joined by commas, such as
            // "A,C". Single-choice types give the chosen Value. Signature, Drawing and UniqueId
            // give null.
            var value = (int)answer["ChecklistAnswerTypeId"] switch
            {
                MultiSelect => string.Join(",", choices.Where(c => (bool?)c["Selected"] == true).Select(c => (string)c["Value"])),
                OptionButtons or DropDownList => (string)choices.FirstOrDefault(c => (int?)c["Id"] == (int?)answer["ChecklistMultiChoiceAnswerId"])?["Value"],
                Text or TextMultiLine or Number or Date or Time or Tickbox => (string)answer["Answer"],
                _ => null,
            };
            // An empty value counts as no answer.
            return string.IsNullOrEmpty(value) ? null : value;
        }

        static bool Visible(JToken checklist, JToken section, JToken answer)
        {
            // Section rule: the section is hidden when any answer to the control question in
            // another section differs from VisibleAnswerValue. If no section holds that question,
            // the section shows.
            var questionId = (int?)section["VisibleQuestionId"];
            var controls = checklist["Sections"].Where(s => (int?)s["ChecklistSectionId"] != (int?)section["ChecklistSectionId"])
                .SelectMany(s => s["Answers"]).Where(a => (int)a["ChecklistQuestionId"] == questionId).ToList();
            if (questionId != null && controls.Any(a => AnswerValue(a) != (string)section["VisibleAnswerValue"]))
                return false;
            // Answer rule: the control question is looked up only in the same section, and a
            // missing control leaves the answer on show.
            questionId = (int?)answer["VisibleQuestionId"];
            var control = section["Answers"].FirstOrDefault(a => (int)a["ChecklistQuestionId"] == questionId);
            return questionId == null || control == null || AnswerValue(control) == (string)answer["VisibleAnswerValue"];
        }

        /// <summary>Required questions on show that have no answer (or too few photos), named by section.</summary>
        public static List<string> MissingAnswers(Store store, JObject checklist)
        {
            var missing = new List<string>();
            foreach (var section in checklist["Sections"])
                foreach (var answer in section["Answers"].Where(a => Visible(checklist, section, a)))
                {
                    // The template's question is preferred. The answer's own copy of the question
                    // fields is used when the question is gone.
                    var question = Question(store, (int)answer["ChecklistQuestionId"]) ?? (JObject)answer;
                    var type = (int)answer["ChecklistAnswerTypeId"];
                    // Tickbox and UniqueId answers never count as empty, so an unticked box is an
                    // answer.
                    var empty = type switch
                    {
                        Signature => string.IsNullOrEmpty((string)answer["AnswerBinary"]),
                        Drawing => string.IsNullOrEmpty((string)answer["DrawingStorageUrl"]),
                        Text or TextMultiLine or Number or Date or Time or MultiSelect or OptionButtons or DropDownList => AnswerValue(answer) == null,
                        _ => false,
                    };
                    // The photo shortfall: RequiredPhotos 3 with 1 photo gives 2. Without
                    // AllowPhotos it is 0.
                    var photos = (bool?)question["AllowPhotos"] == true ? ((int?)question["RequiredPhotos"] ?? 0) - (answer["Photos"]?.Count() ?? 0) : 0;
                    // A repeated section adds its copy number, for example "Checks 2: Tyres".
                    var title = $"{section["SectionText"]}{(section["MultiNumber"]?.Type == JTokenType.Integer ? " " + section["MultiNumber"] : "")}: {answer["QuestionText"]}";
                    // A required, empty answer is listed once, without its photo shortfall.
                    if (empty && (bool?)question["IsRequired"] == true)
                        missing.Add(title);
                    else if (photos > 0)
                        missing.Add($"{title} ({photos} more photo{(photos > 1 ? "s" : "")})");
                }
            return missing;
        }

        /// <summary>Keeps an uploaded photo or drawing (JPEG or PNG) in memory, replacing one of the same name.</summary>
        public static JObject Upload(Store store, HttpContext ctx, int? checklistId, string baseUrl)
        {
            var file = ctx.Request.Form.Files.FirstOrDefault() ?? throw new RequestRefused("No file was uploaded.");
            using var stream = new MemoryStream();
            file.CopyTo(stream);
            var bytes = stream.ToArray();
            // Quotes around the sent name are trimmed and any folder part is dropped.
            var name = Path.GetFileName(file.FileName.Trim('"'));
            // Only the JPEG and PNG signatures in the first bytes are accepted, and the file needs
            // more than 3 bytes.
            var image = bytes.Length > 3 && ((bytes[0] == 0xFF && bytes[1] == 0xD8) || (bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G'));
            var error = bytes.Length == 0 ? "The file is empty." : image ? null : "Only JPEG or PNG images can be uploaded.";
            if (error == null)
            {
                store.List("ChecklistUploads").Where(u => (string)u["FileName"] == name).ToList().ForEach(u => u.Remove());
                store.List("ChecklistUploads").Add(new JObject { ["FileName"] = name, ["ChecklistId"] = checklistId, ["Content"] = bytes, ["UploadedDateTime"] = DateText.Text(DateTime.Now) });
            }
            // Empty or wrong-type files are not refused. They come back with Uploaded false and
            // UploadError set.
            return new JObject
            {
                ["Uploaded"] = error == null,
                ["FileName"] = name,
                ["FileUrl"] = error == null ? $"{baseUrl}/files/uploads/{Uri.EscapeDataString(name)}" : null,
                ["FileSize"] = bytes.LongLength,
                ["UploadError"] = error,
            };
        }

        public static async Task Send(HttpContext ctx, string name, byte[] bytes)
        {
            if (bytes == null)
            {
                // A missing file answers 404 with no body.
                ctx.Response.StatusCode = 404;
                return;
            }
            // Any extension other than .pdf or .png is sent as JPEG.
            ctx.Response.ContentType = Path.GetExtension(name).ToLowerInvariant() switch { ".pdf" => "application/pdf", ".png" => "image/png", _ => "image/jpeg" };
            await ctx.Response.Body.WriteAsync(bytes);
        }

        /// <summary>The checklist report: a PDF listing the checklist's details and the answers of the sections on show.</summary>
        public static byte[] Report(Store store, JObject checklist)
        {
            if (!Submitted(checklist))
                throw new RequestRefused($"The report of {checklist["Name"]} is made when it is submitted.");
            if ((bool?)checklist["ReportPending"] == true)
                throw new RequestRefused($"The report of {checklist["Name"]} is not made yet; reload the checklists.");
            // A checklist with no matching depot prints an empty depot name.
            var depot = store.Row("Depots", "Id", (int?)checklist["DepotId"]);
            var lines = new List<string>
            {
                $"{checklist["Name"]} - checklist {checklist["ChecklistId"]}",
                $"Depot: {depot?["Name"]}{(checklist["ShiftId"]?.Type == JTokenType.Integer ? $"   Shift: {checklist["ShiftId"]}" : "")}",
                $"Created by: {store.EmployeeName(checklist["CreatedByEmployeeId"])}",
                $"Started: {checklist["StartDateTime"]}   Submitted: {checklist["FinishDateTime"]}",
                $"Location: {checklist["Address"]}",
            };
            foreach (var section in checklist["Sections"])
            {
                lines.Add("");
                lines.Add($"{section["SectionNumber"]}. {section["SectionText"]}{(section["MultiNumber"]?.Type == JTokenType.Integer ? " " + section["MultiNumber"] : "")}");
                // Answers hidden by a visibility rule are left out of the report, as they are from
                // the submit check.
                foreach (var answer in section["Answers"].Where(a => Visible(checklist, section, a)))
                {
                    var value = (int)answer["ChecklistAnswerTypeId"] switch
                    {
                        Tickbox => (string)answer["Answer"] is "1" or "true" or "True" ? "Yes" : "No",
                        MultiSelect => string.Join(", ", answer["AnswerChoices"].Where(c => (bool?)c["Selected"] == true).Select(c => (string)c["Text"])),
                        OptionButtons or DropDownList => (string)answer["AnswerChoices"].FirstOrDefault(c => (int?)c["Id"] == (int?)answer["ChecklistMultiChoiceAnswerId"])?["Text"],
                        Signature => string.IsNullOrEmpty((string)answer["AnswerBinary"]) ? "" : $"Signed by {answer["Answer"]}",
                        Drawing => string.IsNullOrEmpty((string)answer["DrawingStorageUrl"]) ? "" : "Drawing attached",
                        _ => (string)answer["Answer"],
                    };
                    var photos = answer["Photos"]?.Count() ?? 0;
                    lines.Add($"   {answer["QuestionText"]}: {value}{(photos > 0 ? $" ({photos} photo{(photos > 1 ? "s" : "")})" : "")}");
                }
            }
            return Pdf(lines);
        }

        /// <summary>A plain PDF of text lines, 50 lines a page.</summary>
        public static byte[] Pdf(IEnumerable<string> text)
        {
            // Lines over 95 characters are cut into 95-character pieces; for example, 200
            // characters give 95, 95 and 10.
            var lines = text.SelectMany(l => l.Length <= 95 ? new[] { l } : l.Chunk(95).Select(c => new string(c))).ToList();
            // Object numbers are list index plus 1: the catalog is 1, the page list 2 and the font
            // 3. Slot 2 is filled at the end, once the pages are known.
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            var kids = new List<string>();
            // Empty text still gives one blank page.
            foreach (var page in lines.Count == 0 ? new[] { Array.Empty<string>() } : lines.Chunk(50))
            {
                // The text is 10-point Helvetica with 14-point leading, starting at 40,800 on a
                // 595×842 page. 50 lines end about 700 points lower, and each T* moves down one
                // line.
                var content = new StringBuilder("BT /F1 10 Tf 14 TL 40 800 Td\n");
                foreach (var line in page)
                    content.Append('(').Append(new string(line.Select(c => c < 32 || c > 126 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                content.Append("ET");
                // Every character is ASCII, so the character count equals the byte length PDF
                // expects.
                objects.Add($"<< /Length {content.Length} >>\nstream\n{content}\nendstream");
                // After the stream is added, objects.Count is the stream's object number.
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>");
                // Likewise, objects.Count is now this page's own number.
                kids.Add($"{objects.Count} 0 R");
            }
            objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids)}] /Count {kids.Count} >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                // The offsets are byte positions because every character is ASCII.
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            // Entry 0 is the required free entry. Each entry is exactly 20 bytes, trailing space
            // and newline included.
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            // Size counts object 0 as well.
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
