// Stands in for the company's API server: the Employee controller's endpoints. Leave in "EmployeeLeaves" (reasons in
// "UnavailableReasons"), the document wallet in "WalletDocuments", the shared folder tree in "GeneralDocuments" (files
// beside data.json), work times in "WorkTimes", weekday availability in "EmployeeAvailabilities"; confirmed shifts
// for the availability warning are read from "Shifts" and "ShiftEmployees".
namespace ApiServer
{
    using Newtonsoft.Json.Linq;

    public static partial class Server
    {
        static void MapEmployee(WebApplication app, Store store)
        {
            EmployeeData.Seed(store);
            void Map(string verb, string action, Func<HttpContext, JObject, JObject, object> handler, object refusedModel = null) => MapAction(app, store, verb, "/api/Employee/" + action, handler, refusedModel);

            Map("POST", "EmployeeLeaveEntryModel", (ctx, me, body) =>
            {
                var leave = (int?)body["Id"] == null ? null : EmployeeData.Leave(store, me, (int?)body["Id"], body);
                return new JObject
                {
                    ["EmployeeUnavailableId"] = leave?["EmployeeUnavailableId"],
                    ["EmployeeId"] = me["EmployeeId"],
                    ["UnavailableReasonId"] = leave?["UnavailableReasonId"],
                    ["UnavailableShiftTypeId"] = leave?["UnavailableShiftTypeId"],
                    ["StartDate"] = leave?["StartDate"],
                    ["StartShiftTypeId"] = leave?["StartShiftTypeId"],
                    ["FinishDate"] = leave?["FinishDate"],
                    ["FinishShiftTypeId"] = leave?["FinishShiftTypeId"],
                    ["Comments"] = leave?["Comments"],
                    ["LeaveStatus"] = EmployeeData.LeaveStatuses[(int?)leave?["LeaveStatus"] ?? 0],
                    ["UnavailableReasons"] = new JArray(store.List("UnavailableReasons").Select(r => Phrase((int)r["Id"], (string)r["Text"]))),
                    ["ShiftTypes"] = new JArray(EmployeeData.ShiftTypes.Select(t => Phrase(t.Key, t.Value))),
                    ["UnavailableShiftTypes"] = new JArray(EmployeeData.UnavailableShiftTypes.Select(t => Phrase(t.Key, t.Value))),
                };
            });
            Map("POST", "EmployeeLeaveItems", (ctx, me, body) =>
            {
                if ((string)body["Entity"] != "Employee" || (int?)body["Id"] != (int)me["EmployeeId"])
                    throw new RequestRefused("Invalid Employee.");
                return EmployeeData.Leaves(store, me).OrderByDescending(l => (DateTime)l["StartDate"]).Select(l => new JObject
                {
                    ["EmployeeUnavailableItem"] = Item(l["EmployeeUnavailableId"], EmployeeData.Reason(store, l), "EmployeeUnavailable", EmployeeData.Sign("EmployeeUnavailable", (int)l["EmployeeUnavailableId"])),
                    ["EmployeeUnavailableId"] = l["EmployeeUnavailableId"],
                    ["EmployeeId"] = l["EmployeeId"],
                    ["UnavailableReason"] = EmployeeData.Reason(store, l),
                    ["UnavailableShiftType"] = EmployeeData.UnavailableShiftTypes.GetValueOrDefault((int)l["UnavailableShiftTypeId"]),
                    ["StartDate"] = l["StartDate"],
                    ["StartShiftType"] = EmployeeData.ShiftTypes.GetValueOrDefault((int)l["StartShiftTypeId"]),
                    ["FinishDate"] = l["FinishDate"],
                    ["FinishShiftType"] = EmployeeData.ShiftTypes.GetValueOrDefault((int)l["FinishShiftTypeId"]),
                    ["Comments"] = l["Comments"],
                    ["LeaveStatus"] = EmployeeData.LeaveStatuses[(int?)l["LeaveStatus"] ?? 0],
                }).ToList();
            });
            Map("POST", "SaveEmployeeLeave", (ctx, me, body) =>
            {
                if ((int?)body["EmployeeId"] != (int)me["EmployeeId"])
                    throw new RequestRefused("Invalid Employee.");
                var reasonId = (int?)body["UnavailableReasonId"];
                if (!store.List("UnavailableReasons").Any(r => (int)r["Id"] == reasonId))
                    throw new RequestRefused("A leave reason is required.");
                var unavailable = (int?)body["UnavailableShiftTypeId"] ?? 0;
                if (!EmployeeData.UnavailableShiftTypes.ContainsKey(unavailable))
                    throw new RequestRefused("Unavailable shifts are required.");
                // A day or a night leave covers that shift only, from start to finish.
                int startShift = unavailable == 3 ? (int?)body["StartShiftTypeId"] ?? 0 : unavailable, finishShift = unavailable == 3 ? (int?)body["FinishShiftTypeId"] ?? 0 : unavailable;
                if (!EmployeeData.ShiftTypes.ContainsKey(startShift) || !EmployeeData.ShiftTypes.ContainsKey(finishShift))
                    throw new RequestRefused("A start shift and a finish shift are required.");
                var start = DateText.Parse(body["LeaveStartDate"]) ?? DateText.Parse(body["StartDate"]) ?? throw new RequestRefused("A start date is required.");
                var finish = DateText.Parse(body["LeaveFinishDate"]) ?? DateText.Parse(body["FinishDate"]) ?? throw new RequestRefused("A finish date is required.");
                if (finish.Date < start.Date)
                    throw new RequestRefused("The finish date cannot be before the start date.");
                if (finish.Date == start.Date && finishShift < startShift)
                    throw new RequestRefused("On a single day the finish shift cannot be before the start shift.");
                var id = (int?)body["EmployeeUnavailableId"];
                var leave = id == null ? null : EmployeeData.Leave(store, me, id);
                if (leave != null && (int?)leave["LeaveStatus"] is > 0)
                    throw new RequestRefused($"This leave has been {EmployeeData.LeaveStatuses[(int)leave["LeaveStatus"]].ToLowerInvariant()} and can no longer be changed.");
                var overlap = EmployeeData.Leaves(store, me).FirstOrDefault(l => l != leave && (int?)l["LeaveStatus"] != 2
                    && ((DateTime)l["StartDate"]).Date <= finish.Date && ((DateTime)l["FinishDate"]).Date >= start.Date);
                if (overlap != null)
                    throw new RequestRefused($"This leave overlaps your leave from {DateText.Text((DateTime)overlap["StartDate"], DateText.DateFormat)} to {DateText.Text((DateTime)overlap["FinishDate"], DateText.DateFormat)}.");
                if (leave == null)
                {
                    leave = new JObject { ["EmployeeUnavailableId"] = store.NextId("EmployeeLeaves", "EmployeeUnavailableId"), ["EmployeeId"] = me["EmployeeId"] };
                    store.List("EmployeeLeaves").Add(leave);
                }
                leave["UnavailableReasonId"] = reasonId;
                leave["UnavailableShiftTypeId"] = unavailable;
                leave["StartDate"] = start.Date;
                leave["StartShiftTypeId"] = startShift;
                leave["FinishDate"] = finish.Date;
                leave["FinishShiftTypeId"] = finishShift;
                leave["Comments"] = body["Comments"];
                leave["LeaveStatus"] = 0;
                return true;
            }, false);
            Map("POST", "DeleteEmployeeLeave", (ctx, me, body) =>
            {
                var leave = EmployeeData.Leave(store, me, (int?)body["Id"], body);
                if ((int?)leave["LeaveStatus"] is > 0)
                    throw new RequestRefused($"This leave has been {EmployeeData.LeaveStatuses[(int)leave["LeaveStatus"]].ToLowerInvariant()} and can no longer be deleted.");
                leave.Remove();
                return true;
            }, false);
            Map("POST", "EmployeeDocumentWallet", (ctx, me, body) => new JObject
            {
                ["Documents"] = new JArray(store.List("WalletDocuments").Where(d => (int)d["EmployeeId"] == (int)me["EmployeeId"]).Select(d => EmployeeData.Document(store, d, "EmployeeDocument"))),
            });
            Map("POST", "DownloadEmployeeWalletDocument", (ctx, me, body) =>
            {
                var document = store.List("WalletDocuments").FirstOrDefault(d => (int)d["EmployeeId"] == (int)me["EmployeeId"] && (string)d["Name"] == (string)body["DocumentName"]);
                return File.ReadAllBytes(store.FilePath((string)document?["File"] ?? throw new RequestRefused("Document not found.")));
            });
            Map("GET", "GetGeneralDocuments", (ctx, me, body) =>
            {
                var folder = EmployeeData.Folder(store, ctx.Request.Query["folderPath"]);
                return new JObject
                {
                    ["Documents"] = new JArray((folder["Folders"] ?? new JArray()).Select(f => new JObject
                    {
                        ["Document"] = Item(null, (string)f["Name"], "Folder"),
                        ["Name"] = f["Name"], ["DocumentUrl"] = null, ["FileSize"] = 0, ["UploadedDateTime"] = null, ["IsFolder"] = true,
                    }).Concat((folder["Files"] ?? new JArray()).Select(f => EmployeeData.Document(store, f, "GeneralDocument")))),
                };
            });
            Map("POST", "DownloadGeneralDocument", (ctx, me, body) =>
            {
                var file = EmployeeData.Folder(store, (string)body["FolderPath"])["Files"]?.FirstOrDefault(f => (string)f["Name"] == (string)body["DocumentName"]);
                return File.ReadAllBytes(store.FilePath((string)file?["File"] ?? throw new RequestRefused("Document not found.")));
            });
            Map("POST", "EmployeeWorkTimes", (ctx, me, body) =>
            {
                var date = DateText.Parse(body["WorkDate"]) ?? throw new RequestRefused("Invalid work date.");
                return new JObject
                {
                    ["EmployeeWorkTimeItems"] = new JArray(store.List("WorkTimes")
                        .Where(w => (int)w["EmployeeId"] == (int)me["EmployeeId"] && DateTime.Today.AddDays((int?)w["DayOffset"] ?? 0) == date.Date)
                        .Select(w => EmployeeData.WorkTime(w, date.Date))),
                };
            });
            Map("GET", "GetEmployeeAvailability", (ctx, me, body) => new JObject
            {
                ["Availabilities"] = new JArray(EmployeeData.Availabilities(store, me).Select(a => new JObject
                {
                    ["EmployeeAvailability"] = EmployeeData.AvailabilityItem(a),
                    ["WeekDay"] = a["WeekDay"],
                    ["WeekDayName"] = EmployeeData.WeekDayName((int)a["WeekDay"]),
                    ["AvailableDay"] = a["AvailableDay"],
                    ["AvailableNight"] = a["AvailableNight"],
                    ["AvailabilityWarning"] = EmployeeData.AvailabilityWarning(store, me, a),
                })),
            });
            Map("POST", "SaveEmployeeAvailability", (ctx, me, body) =>
            {
                var availability = EmployeeData.Availabilities(store, me).FirstOrDefault(a => (int)a["EmployeeAvailabilityId"] == (int?)body["EmployeeAvailability"]?["Id"])
                    ?? throw new RequestRefused("Availability not found.");
                availability["AvailableDay"] = (bool?)body["AvailableDay"] ?? false;
                availability["AvailableNight"] = (bool?)body["AvailableNight"] ?? false;
                return new JObject { ["EmployeeAvailability"] = EmployeeData.AvailabilityItem(availability), ["AvailabilityWarning"] = EmployeeData.AvailabilityWarning(store, me, availability) };
            });
        }
    }

    public static class EmployeeData
    {
        // The app's ShiftType, UnavailableShiftType and LeaveStatus enums.
        public static readonly Dictionary<int, string> ShiftTypes = new() { [1] = "Day", [2] = "Night" };
        public static readonly Dictionary<int, string> UnavailableShiftTypes = new() { [1] = "Day Shift", [2] = "Night Shift", [3] = "Day and Night Shift" };
        public static readonly string[] LeaveStatuses = { "Requested", "Approved", "Declined" };

        /// <summary>Leave in the data gives its dates as days from today.</summary>
        public static void Seed(Store store)
        {
            foreach (var leave in store.List("EmployeeLeaves").Where(l => l["StartDate"] == null))
            {
                leave["StartDate"] = DateTime.SpecifyKind(DateTime.Today.AddDays((int)leave["StartOffset"]), DateTimeKind.Unspecified);
                leave["FinishDate"] = DateTime.SpecifyKind(DateTime.Today.AddDays((int)leave["FinishOffset"]), DateTimeKind.Unspecified);
            }
        }

        public static IEnumerable<JObject> Leaves(Store store, JObject employee) => store.List("EmployeeLeaves").Children<JObject>().Where(l => (int)l["EmployeeId"] == (int)employee["EmployeeId"]);

        public static JObject Leave(Store store, JObject employee, int? id) => Leaves(store, employee).FirstOrDefault(l => (int)l["EmployeeUnavailableId"] == id) ?? throw new RequestRefused("Leave not found.");

        /// <summary>A leave the app names by the linked item it was given ({Id, Entity, Signature}): the signature must be the one issued.</summary>
        public static JObject Leave(Store store, JObject employee, int? id, JObject item) =>
            (string)item["Signature"] == Sign((string)item["Entity"], id ?? 0) ? Leave(store, employee, id) : throw new RequestRefused("Invalid leave request.");

        static readonly byte[] SigningKey = System.Security.Cryptography.RandomNumberGenerator.GetBytes(32);

        /// <summary>The signature the server issues with a linked item, so the app cannot name another record.</summary>
        public static string Sign(string entity, int id) => Convert.ToHexString(System.Security.Cryptography.HMACSHA256.HashData(SigningKey, System.Text.Encoding.UTF8.GetBytes($"{entity}:{id}")))[..16];

        public static string Reason(Store store, JToken leave) => (string)store.Row("UnavailableReasons", "Id", (int)leave["UnavailableReasonId"])?["Text"];

        /// <summary>A DocumentItem for a file in the data ({Id, Name, File, DayOffset}): its size is the real file's.</summary>
        public static JObject Document(Store store, JToken document, string entity) => new()
        {
            ["Document"] = Server.Item(document["DocumentId"], (string)document["Name"], entity),
            ["Name"] = document["Name"],
            ["DocumentUrl"] = null,
            ["FileSize"] = new FileInfo(store.FilePath((string)document["File"])).Length,
            ["UploadedDateTime"] = DateText.Text(DateText.FromOffset(document["DayOffset"], "09:00")),
            ["IsFolder"] = false,
        };

        /// <summary>A folder of the shared tree ({Folders: [{Name, Folders, Files}], Files}) by its path ("a/b").</summary>
        public static JObject Folder(Store store, string path)
        {
            var folder = store.Data["GeneralDocuments"] ?? new JObject();
            foreach (var part in (path ?? string.Empty).Split('/', '\\', StringSplitOptions.RemoveEmptyEntries))
                folder = folder["Folders"]?.FirstOrDefault(f => string.Equals((string)f["Name"], part, StringComparison.OrdinalIgnoreCase)) ?? throw new RequestRefused($"Folder {path} not found.");
            return (JObject)folder;
        }

        /// <summary>
        /// An EmployeeWorkTimeItem from a record {Start, Finish, BreakStart "HH:mm", BreakMinutes, ...}: a night shift may
        /// finish the next day; the hours worked exclude the break; times that don't fit say why.
        /// </summary>
        public static JObject WorkTime(JToken work, DateTime date)
        {
            DateTime? At(string key) => string.IsNullOrEmpty((string)work[key]) ? null : date.Add(TimeSpan.Parse((string)work[key], System.Globalization.CultureInfo.InvariantCulture));
            var night = (string)work["ShiftType"] == "Night";
            DateTime? start = At("Start"), finish = At("Finish"), breakStart = At("BreakStart");
            if (night && finish <= start) finish = finish.Value.AddDays(1);
            if (night && breakStart < start) breakStart = breakStart.Value.AddDays(1);
            var breakMinutes = (int?)work["BreakMinutes"] ?? 0;
            var minutes = (int)((finish - start)?.TotalMinutes ?? 0) - breakMinutes;
            var error = start == null || finish == null ? "Start and finish times have not both been entered."
                : finish <= start ? "The finish time is before the start time."
                : breakStart != null && (breakStart < start || breakStart.Value.AddMinutes(breakMinutes) > finish) ? "The break is outside the work time."
                : minutes <= 0 ? "The break is longer than the work time." : null;
            return new JObject
            {
                ["ShiftDocketEmployee"] = Server.Item(work["ShiftDocketEmployeeId"], (string)work["Client"], "ShiftDocketEmployee"),
                ["ShiftDate"] = DateText.Text(date, DateText.DateFormat),
                ["ShiftType"] = work["ShiftType"],
                ["Depot"] = work["Depot"],
                ["Client"] = work["Client"],
                ["Location"] = work["Location"],
                ["WorkType"] = work["WorkType"],
                ["StartDateTime"] = DateText.Text(start),
                ["FinishDateTime"] = DateText.Text(finish),
                ["BreakStartDateTime"] = DateText.Text(breakStart),
                ["BreakMinutes"] = breakMinutes,
                ["WorkHours"] = error == null ? minutes / 60 : 0,
                ["WorkMinutes"] = error == null ? minutes % 60 : 0,
                ["ValidWorkTimes"] = error == null,
                ["WorkTimeError"] = error,
            };
        }

        /// <summary>The employee's seven weekday rows (1 = Monday), made available day and night where the data has none.</summary>
        public static List<JObject> Availabilities(Store store, JObject employee)
        {
            var list = store.List("EmployeeAvailabilities");
            for (var day = 1; day <= 7; day++)
                if (!list.Any(a => (int)a["EmployeeId"] == (int)employee["EmployeeId"] && (int)a["WeekDay"] == day))
                    list.Add(new JObject { ["EmployeeAvailabilityId"] = store.NextId("EmployeeAvailabilities", "EmployeeAvailabilityId"), ["EmployeeId"] = employee["EmployeeId"], ["WeekDay"] = day, ["AvailableDay"] = true, ["AvailableNight"] = true });
            return list.Children<JObject>().Where(a => (int)a["EmployeeId"] == (int)employee["EmployeeId"]).OrderBy(a => (int)a["WeekDay"]).ToList();
        }

        public static string WeekDayName(int weekDay) => ((DayOfWeek)(weekDay % 7)).ToString();

        public static JObject AvailabilityItem(JToken availability) => Server.Item(availability["EmployeeAvailabilityId"], WeekDayName((int)availability["WeekDay"]), "EmployeeAvailability");

        /// <summary>Names the confirmed shifts from today on that fall on the row's weekday in a part of the day now marked unavailable.</summary>
        public static string AvailabilityWarning(Store store, JObject employee, JToken availability)
        {
            var clashes = store.List("Shifts").Children<JObject>().Where(s => (bool?)s["Cancelled"] != true)
                .Select(s => (Shift: s, Date: DateTime.Today.AddDays((int?)s["DayOffset"] ?? 0), Night: s["ShiftType"]?.Type == JTokenType.Integer ? (int)s["ShiftType"] == 2 : (string)s["ShiftType"] is "Night" or "night" or "2"))
                .Where(s => s.Date >= DateTime.Today && ((int)s.Date.DayOfWeek + 6) % 7 + 1 == (int)availability["WeekDay"]
                    && store.List("ShiftEmployees").Any(e => (int?)e["ShiftId"] == (int)s.Shift["ShiftId"] && (int?)e["EmployeeId"] == (int)employee["EmployeeId"] && (bool?)e["Confirmed"] == true)
                    && !(bool)availability[s.Night ? "AvailableNight" : "AvailableDay"])
                .OrderBy(s => s.Date).Select(s => $"{(s.Night ? "night" : "day")} shift on {DateText.Text(s.Date, DateText.DateFormat)}").Distinct().ToList();
            return clashes.Count == 0 ? null : $"You are confirmed for a {string.Join(", ", clashes)}. Those shifts still stand; please speak to your supervisor.";
        }
    }
}
