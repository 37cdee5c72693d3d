// Stands in for the company's API server: the Shift and SMS controllers' endpoints. Every answer is worked out from
// data.json (jobs, shifts with their staff, vehicles and arrow boards, documents, dockets, SMS messages, and the
// checklist records in "Checklists"); shift dates are stored as day offsets from today so the data never goes stale.
namespace ApiServer
{
    using System.Globalization;
    using Newtonsoft.Json.Linq;
    using static ApiServer.DateText;

    public static partial class Server
    {
        static void MapShift(WebApplication app, Store store)
        {
            var api = new ShiftApi(store);
            // A refusal of an action the app reads as a bool carries false.
            void Post(string path, Func<JObject, JObject, string, object> action, object refusal = null) => MapAction(app, store, "POST", path, (ctx, me, r) => action(r, me, BaseUrl(ctx)), refusal);
            Post("/api/Shift/GetShifts", (r, me, _) => api.GetShifts(r, me));
            Post("/api/Shift/GetLinkedShiftList", (r, me, _) => api.GetLinkedShiftList(r, me));
            Post("/api/Shift/PastShiftList", (r, me, _) => api.PastShiftList(r, me));
            Post("/api/Shift/ConfirmShiftEmployee", (r, me, _) => api.ConfirmShiftEmployee(r, me, true), false);
            Post("/api/Shift/DeclineShiftEmployee", (r, me, _) => api.ConfirmShiftEmployee(r, me, false), false);
            Post("/api/Shift/ShiftDetails", api.ShiftDetails);
            Post("/api/Shift/ActivateShiftPermit", (r, me, _) => api.ShiftPermit(r, me, true), false);
            Post("/api/Shift/DeactivateShiftPermit", (r, me, _) => api.ShiftPermit(r, me, false), false);
            Post("/api/Shift/ShiftDocuments", api.ShiftDocuments);
            Post("/api/Shift/DownloadShiftDocument", (r, me, _) => api.DownloadShiftDocument(r, me));
            Post("/api/Shift/TakeOverLinkedShiftDocket", (r, me, _) => api.TakeOverLinkedShiftDocket(r, me));
            // A reload also makes the reports still pending of the checklists it lists, as Checklist/GeneralChecklistItems does.
            Post("/api/Shift/ChecklistItems", (r, me, url) => api.ChecklistItems(api.MyShift(me, (int?)r["Id"]), me, url, true));
            Post("/api/Shift/CreateShiftAndEmployeeDocket", (r, me, _) => api.CreateShiftAndEmployeeDocket(r, me));
            Post("/api/Shift/GetShiftDocket", (r, me, _) => api.GetShiftDocket(r, me));
            Post("/api/Shift/SaveShiftDocket", (r, me, _) => api.SaveShiftDocket(r, me));
            Post("/api/Shift/ApproveShiftDocket", (r, me, _) => api.ApproveShiftDocket(r, me), false);
            Post("/api/SMS/GetEmployeeSMSes", (r, me, _) => api.GetEmployeeSMSes(me));
            Post("/api/SMS/AcknowledgeSMS", (r, me, _) => api.AcknowledgeSMS(r, me));
        }
    }

    /// <summary>
    /// The Shift and SMS actions over the store's data. Dates the app parses travel as text in its Constants formats
    /// (DateFormat, DateTimeFormat, TimeFormat); DateTime members travel as ISO.
    /// </summary>
    public class ShiftApi
    {
        readonly Store store;
        public ShiftApi(Store store) => this.store = store;

        #region Lookups

        JObject Settings => (JObject)store.Data["ShiftSettings"];
        JObject Shift(JObject staff) => store.Row("Shifts", "ShiftId", (int?)staff["ShiftId"]);
        JObject Job(JObject shift) => store.Row("Jobs", "JobId", (int?)shift["JobId"]);
        IEnumerable<JObject> Staff(JObject shift) => store.Rows("ShiftEmployees", "ShiftId", (int?)shift["ShiftId"]);
        JObject Docket(JObject shift) => store.Row("Dockets", "ShiftId", (int?)shift["ShiftId"]);
        static int Id(JObject employee) => (int)employee["EmployeeId"];
        static bool Is(JToken flag) => (bool?)flag ?? false;
        static bool Cancelled(JObject shift, JObject staff) => Is(shift["Cancelled"]) || Is(staff["Cancelled"]);
        static bool Linked(JObject shift) => Is(shift["LinkedShift"]);

        string Name(JObject staff) => store.EmployeeName(staff["EmployeeId"]) ?? (string)staff["EmployeeName"];
        string Mobile(JObject staff) => (string)store.Employee(staff["EmployeeId"])?["Mobile"] ?? (string)staff["Mobile"];
        IEnumerable<JObject> MyStaff(JObject me) => store.Rows("ShiftEmployees", "EmployeeId", Id(me));
        JObject MyStaffOn(JObject me, JObject shift) => Staff(shift).FirstOrDefault(s => (int?)s["EmployeeId"] == Id(me));
        bool Works(JObject shift, int? employeeId) => employeeId != null && Staff(shift).Any(s => (int?)s["EmployeeId"] == employeeId);

        /// <summary>The employee's own shift employee record; another employee's is refused.</summary>
        JObject Mine(JObject me, int? shiftEmployeeId) => MyStaff(me).FirstOrDefault(s => (int?)s["ShiftEmployeeId"] == shiftEmployeeId)
            ?? throw new RequestRefused("Shift not found. It is not one of your shifts.");

        /// <summary>A shift the employee works on.</summary>
        public JObject MyShift(JObject me, int? shiftId)
        {
            var shift = store.Row("Shifts", "ShiftId", shiftId);
            return shift != null && MyStaffOn(me, shift) != null ? shift : throw new RequestRefused("Shift not found. It is not one of your shifts.");
        }

        /// <summary>The shifts of the same job; the one not flagged LinkedShift is the primary.</summary>
        IEnumerable<JObject> JobShifts(JObject shift) => store.Rows("Shifts", "JobId", (int?)shift["JobId"]).OrderBy(s => Linked(s)).ThenBy(s => (int)s["ShiftId"]);

        /// <summary>A linked shift with its own team: staff on it who are not on the primary shift.</summary>
        bool OwnTeam(JObject shift) => Linked(shift) && Staff(shift).Any(s => !Works(JobShifts(shift).First(), (int?)s["EmployeeId"]));

        string Phrase(string list, int? id) => (string)store.Row(list, "Id", id)?["Text"];

        #endregion

        #region Dates

        /// <summary>Today without a kind, so DateTime members go out as plain local ISO text.</summary>
        static DateTime Today => DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
        static DateTime ShiftDate(JObject shift) => Today.AddDays((int)shift["DayOffset"]);

        /// <summary>A clock time of the shift as a date and time: night shifts move times before noon to the next day.</summary>
        static DateTime? At(JObject shift, string time)
        {
            if (string.IsNullOrEmpty(time)) return null;
            var t = TimeSpan.ParseExact(time, @"hh\:mm", CultureInfo.InvariantCulture);
            return ShiftDate(shift).AddDays((string)shift["ShiftType"] == "Night" && t.Hours < 12 ? 1 : 0).Add(t);
        }

        /// <summary>An end time: the day after its start when the clock time is earlier.</summary>
        static DateTime? Until(DateTime? start, string time)
        {
            if (start == null || string.IsNullOrEmpty(time)) return null;
            var end = start.Value.Date.Add(TimeSpan.ParseExact(time, @"hh\:mm", CultureInfo.InvariantCulture));
            return end <= start ? end.AddDays(1) : end;
        }

        static DateTime SiteStart(JObject shift, JObject staff) => At(shift, (string)staff["StartSiteTime"] ?? (string)shift["StartSiteTime"]).Value;
        static DateTime DepotStart(JObject shift, JObject staff) => At(shift, (string)staff["StartDepotTime"] ?? (string)shift["StartDepotTime"]).Value;
        static DateTime? Clock(JObject shift, JToken minutes) => (int?)minutes is int m ? ShiftDate(shift).AddMinutes(m) : null;
        static int? MinutesOf(JObject shift, DateTime? value) => value == null ? null : (int)(value.Value - ShiftDate(shift)).TotalMinutes;

        int? Offset(DateTime? value)
        {
            try { return value == null ? null : (int)TimeZoneInfo.FindSystemTimeZoneById((string)Settings["TimeZone"]).GetUtcOffset(value.Value).TotalHours; }
            catch (TimeZoneNotFoundException) { return null; }
        }

        static string Version(JObject row) => Convert.ToBase64String(BitConverter.GetBytes((long?)row["Version"] ?? 1L).Reverse().ToArray());
        static void Bump(JObject row) => row["Version"] = ((long?)row["Version"] ?? 1L) + 1;

        #endregion

        #region Shift lists

        /// <summary>One shift employee as the shift list and the shift's staff list show it.</summary>
        JObject ShiftEmployeeModel(JObject staff)
        {
            var shift = Shift(staff);
            var job = Job(shift);
            var role = (string)staff["Role"];
            var site = SiteStart(shift, staff);
            var depot = DepotStart(shift, staff);
            var meetAtSite = Is(staff["MeetAtSite"]);
            var cancelled = Cancelled(shift, staff);
            return new JObject
            {
                ["ShiftEmployeeID"] = staff["ShiftEmployeeId"],
                ["ShiftID"] = shift["ShiftId"],
                ["Shift"] = Server.Item(shift["ShiftId"], (string)job["JobTitle"], "Shift"),
                ["EmployeeId"] = staff["EmployeeId"],
                ["EmployeeName"] = Is(staff["Hire"]) ? $"{Name(staff)} ({staff["HireCompany"]})" : Name(staff),
                ["ShiftDate"] = Text(ShiftDate(shift), DateFormat),
                ["ShiftType"] = shift["ShiftType"],
                ["Client"] = job["Client"],
                ["JobTitle"] = job["JobTitle"],
                ["Location"] = job["Location"],
                ["DepotName"] = store.Row("Depots", "Id", (int?)job["DepotId"])?["Name"],
                ["MeetAtSite"] = meetAtSite,
                ["MeetAtSiteText"] = MeetAtText(shift, staff),
                ["MeetingDateText"] = Text(meetAtSite ? site : depot, DateFormat),
                ["DepotStartDate"] = Text(depot, DateFormat),
                ["StartDepotTimeText"] = Text(depot, TimeFormat),
                ["SiteStartDate"] = Text(site, DateFormat),
                ["StartSiteTimeText"] = Text(site, TimeFormat),
                ["Role"] = role,
                ["Supervisor"] = role == "Supervisor",
                ["TeamLeader"] = role == "TeamLeader",
                ["Confirmed"] = Is(staff["Confirmed"]),
                ["Declined"] = Is(staff["Declined"]),
                ["Acknowledged"] = Is(staff["Acknowledged"]),
                ["Cancelled"] = cancelled,
                ["CancelledDateTime"] = cancelled ? Text(ShiftDate(shift).AddHours(-((double?)shift["CancelledHoursBefore"] ?? 0))) : null,
                ["CancelledText"] = cancelled ? (string)shift["CancelledText"] ?? (string)staff["CancelledText"] : null,
                ["LinkedShift"] = Linked(shift),
                ["LinkedShiftCount"] = JobShifts(shift).Count(s => (int)s["ShiftId"] != (int)shift["ShiftId"] && Works(s, (int?)staff["EmployeeId"])),
                ["SMSComments"] = staff["SMSComments"],
                ["WorkType"] = Phrase("WorkTypes", (int?)staff["WorkTypeId"]),
                ["PersonalProtectionEquipments"] = staff["PersonalProtectionEquipments"],
                ["PhoneNumber"] = Mobile(staff),
                ["HidePhoneNumber"] = Is(staff["HidePhoneNumber"]),
                ["License"] = staff["License"],
            };
        }

        string MeetAtText(JObject shift, JObject staff) => Is(staff["MeetAtSite"])
            ? $"Meet at site {Text(SiteStart(shift, staff), TimeFormat)}"
            : $"Meet at {store.Row("Depots", "Id", (int?)Job(shift)["DepotId"])?["Name"] ?? "depot"} {Text(DepotStart(shift, staff), TimeFormat)}";

        public object GetShifts(JObject r, JObject me)
        {
            var date = DateText.Parse(r["RequestedDate"])?.Date ?? throw new RequestRefused("Invalid requested date.");
            var future = Is(r["IncludeFutureShifts"]);
            return MyStaff(me).Select(staff => (staff, shift: Shift(staff)))
                .Where(x => ShiftDate(x.shift) == date || future && ShiftDate(x.shift) > date)
                // A linked shift is reached from its primary shift's linked shift list when the employee works both.
                .Where(x => !Is(r["ExcludeLinkedShifts"]) || !Linked(x.shift) || !Works(JobShifts(x.shift).First(), Id(me)))
                .OrderBy(x => SiteStart(x.shift, x.staff))
                .Select(x => ShiftEmployeeModel(x.staff)).ToList();
        }

        public object GetLinkedShiftList(JObject r, JObject me)
        {
            var shift = Shift(Mine(me, (int?)r["ShiftEmployeeId"]));
            var items = JobShifts(shift).Select(s => (shift: s, staff: MyStaffOn(me, s))).Where(x => x.staff != null).Select(x =>
            {
                var team = Staff(x.shift).Where(s => !Cancelled(x.shift, s) && !Is(s["Declined"])).ToList();
                var meeting = Is(x.staff["MeetAtSite"]) ? SiteStart(x.shift, x.staff) : DepotStart(x.shift, x.staff);
                return new JObject
                {
                    ["ShiftEmployeeId"] = x.staff["ShiftEmployeeId"],
                    ["ShiftId"] = x.shift["ShiftId"],
                    ["ShiftDate"] = Text(ShiftDate(x.shift), DateFormat),
                    ["Client"] = Job(x.shift)["Client"],
                    ["Location"] = Job(x.shift)["Location"],
                    ["MeetAtSiteText"] = MeetAtText(x.shift, x.staff),
                    ["MeetingDateText"] = Text(meeting, DateFormat),
                    ["PrimaryShift"] = !Linked(x.shift),
                    ["LinkedShift"] = Linked(x.shift),
                    ["ShiftTeamSize"] = team.Count,
                    ["ShiftTeamLeaders"] = string.Join(", ", team.Where(s => (string)s["Role"] == "TeamLeader").Select(Name)),
                };
            });
            return new JObject { ["LinkedShifts"] = new JArray(items) };
        }

        public object PastShiftList(JObject r, JObject me)
        {
            var date = DateText.Parse(r["ShiftDate"])?.Date;
            if (date == null || date >= DateTime.Today) throw new RequestRefused("Invalid shift date. Please select a valid shift date in past.");
            var items = MyStaff(me).Select(staff => (staff, shift: Shift(staff))).Where(x => ShiftDate(x.shift) == date).OrderBy(x => SiteStart(x.shift, x.staff)).Select(x =>
            {
                var model = ShiftEmployeeModel(x.staff);
                var meetingDate = (string)model["MeetingDateText"];
                return new JObject
                {
                    ["Shift"] = model["Shift"],
                    ["ShiftEmployee"] = Server.Item(x.staff["ShiftEmployeeId"], Name(x.staff), "ShiftEmployee"),
                    ["ShiftDate"] = model["ShiftDate"],
                    ["Client"] = model["Client"],
                    ["Location"] = model["Location"],
                    ["MeetAtSiteText"] = model["MeetAtSiteText"],
                    ["MismatchingShiftStartDate"] = meetingDate != (string)model["ShiftDate"] ? meetingDate : string.Empty,
                    ["Confirmed"] = model["Confirmed"],
                    ["Declined"] = model["Declined"],
                    ["Cancelled"] = model["Cancelled"],
                    ["CancelledDateTime"] = model["CancelledDateTime"],
                    ["CancelledText"] = model["CancelledText"],
                    // Details open editable while the shift is recent enough for its docket and checklists.
                    ["Editable"] = !Is(model["Cancelled"]) && !Is(model["Declined"]) && (DateTime.Today - date.Value).TotalDays <= ((int?)Settings["PastShiftEditableDays"] ?? 0),
                };
            });
            return new JObject { ["PastShifts"] = new JArray(items) };
        }

        public object ConfirmShiftEmployee(JObject r, JObject me, bool confirm)
        {
            var staff = Mine(me, (int?)r["ShiftEmployeeId"]);
            if (Cancelled(Shift(staff), staff)) throw new RequestRefused("This shift has been cancelled.");
            staff["Confirmed"] = confirm;
            staff["Declined"] = !confirm;
            staff["Acknowledged"] = true;
            staff[confirm ? "ConfirmedDateTime" : "DeclinedDateTime"] = Text(DateTime.Now);
            return true;
        }

        #endregion

        #region Shift details, permit, documents, checklists

        public object ShiftDetails(JObject r, JObject me, string baseUrl)
        {
            var staff = Mine(me, (int?)r["ShiftEmployeeId"]);
            var shift = Shift(staff);
            if ((int?)r["ShiftId"] != (int)shift["ShiftId"]) throw new RequestRefused("Shift not found. It is not one of your shifts.");
            var job = Job(shift);
            var settings = Settings;
            var docket = Docket(shift);
            var creator = (int?)docket?["CreatedByEmployeeId"];
            var primary = JobShifts(shift).First();
            var enablePermit = (bool?)job["EnableShiftPermit"] ?? Is(settings["EnableShiftPermit"]);
            return new JObject
            {
                ["ShiftModel"] = new JObject
                {
                    ["Shift"] = Server.Item(shift["ShiftId"], (string)job["JobTitle"], "Shift"),
                    ["ShiftID"] = shift["ShiftId"],
                    ["DepotID"] = job["DepotId"],
                    ["DepotName"] = store.Row("Depots", "Id", (int?)job["DepotId"])?["Name"],
                    ["ClientName"] = job["Client"],
                    ["JobTitle"] = job["JobTitle"],
                    ["Location"] = job["Location"],
                    ["Latitude"] = job["Latitude"],
                    ["Longitude"] = job["Longitude"],
                    ["MOANumber"] = job["MOANumber"],
                    ["ShiftComments"] = shift["ShiftComments"],
                    ["ShiftDate"] = ShiftDate(shift),
                    ["ShiftType"] = shift["ShiftType"],
                    ["ClosureStartDateTime"] = Text(At(shift, (string)shift["ClosureStart"])),
                    ["ClosureFinishDateTime"] = Text(Until(At(shift, (string)shift["ClosureStart"]), (string)shift["ClosureFinish"])),
                    ["SiteContactName"] = job["SiteContactName"],
                    ["SiteContactMobile"] = job["SiteContactMobile"],
                    ["PermitActivatedDateTime"] = shift["PermitActivatedDateTime"],
                    ["PermitDeactivatedDateTime"] = shift["PermitDeactivatedDateTime"],
                },
                ["ShiftDocketId"] = docket?["ShiftDocketId"],
                ["HasApprovedDocket"] = Is(docket?["Approved"]),
                ["PreventDocketBeforeShiftStart"] = settings["PreventDocketBeforeShiftStart"],
                ["RestrictDocketEditToCreatedBy"] = settings["RestrictDocketEditToCreatedBy"],
                ["IsPermitActivationMandatory"] = enablePermit && Is(settings["IsPermitActivationMandatory"]),
                ["AppShowPermitActivationIfOptional"] = settings["AppShowPermitActivationIfOptional"],
                ["EnableShiftPermit"] = enablePermit,
                ["ShiftPermitName"] = settings["ShiftPermitName"],
                ["ShowSiteContactDetails"] = settings["ShowSiteContactDetails"],
                ["LinkedShift"] = Linked(shift),
                ["ShiftWithTeamDocketEmployees"] = OwnTeam(shift),
                ["DocketPerEmployee"] = settings["DocketPerEmployee"],
                ["CanCreateDocket"] = settings["CanCreateDocket"],
                ["CreateOwnDocket"] = settings["CreateOwnDocket"],
                ["SiteStartDateTime"] = SiteStart(shift, staff),
                ["ChecklistTemplateItems"] = new JArray(Templates(shift).Select(t => new JObject
                {
                    ["ChecklistTemplate"] = Server.Item(t["TemplateId"], (string)t["Name"], "ChecklistTemplate"),
                    ["FormattedChecklistTemplateTitle"] = t["FormattedTitle"],
                    ["RequiredWithDocket"] = Is(t["RequiredWithDocket"]),
                    ["RequiredForDriver"] = Is(t["RequiredForDriver"]),
                })),
                ["SupervisorShiftEmployee"] = (string)staff["Role"] == "Supervisor",
                ["TeamLeaderShiftEmployee"] = (string)staff["Role"] == "TeamLeader",
                ["DocketCreatedByMe"] = creator == Id(me),
                ["DocketCreatedByEmployeeName"] = store.EmployeeName(creator) ?? (creator == null ? null : Staff(shift).Where(s => (int?)s["EmployeeId"] == creator).Select(Name).FirstOrDefault()),
                ["DocketCreatedByLinkedSupervisor"] = docket != null && creator != Id(me) && Linked(shift)
                    && Staff(primary).Any(p => (int?)p["EmployeeId"] == creator && (string)p["Role"] == "Supervisor"),
                ["ShiftEmployees"] = new JArray(Staff(shift).Select(ShiftEmployeeModel)),
                ["ShiftVehicles"] = new JArray(store.Rows("ShiftVehicles", "ShiftId", (int)shift["ShiftId"]).Select(v => ShiftVehicle(v, docket))),
                ["ShiftArrowBoards"] = new JArray(store.Rows("ShiftArrowBoards", "ShiftId", (int)shift["ShiftId"]).Select(b =>
                {
                    var board = store.Row("ArrowBoards", "ArrowBoardId", (int?)b["ArrowBoardId"]);
                    return new JObject { ["ShiftArrowBoardId"] = b["ShiftArrowBoardId"], ["ArrowBoard"] = $"{board["Type"]} - {board["Rego"]}" };
                })),
                ["CheckListItems"] = new JArray(ChecklistItems(shift, me, baseUrl)),
            };
        }

        JObject ShiftVehicle(JObject shiftVehicle, JObject docket)
        {
            var vehicle = store.Row("Vehicles", "VehicleId", (int?)shiftVehicle["VehicleId"]);
            var driver = store.Row("ShiftEmployees", "ShiftEmployeeId", (int?)shiftVehicle["DriverShiftEmployeeId"]);
            var docketDriver = docket?["Employees"]?.Children<JObject>().FirstOrDefault(e => (int?)e["ShiftEmployeeId"] == (int?)driver?["ShiftEmployeeId"]);
            return new JObject
            {
                ["ShiftVehicleId"] = shiftVehicle["ShiftVehicleId"],
                ["Vehicle"] = Server.Item(vehicle["VehicleId"], (string)vehicle["Rego"], "Vehicle"),
                ["Type"] = vehicle["Type"],
                ["Rego"] = vehicle["Rego"],
                ["RoofMountedArrowBoard"] = Is(vehicle["RoofMountedArrowBoard"]),
                ["DriverShiftEmployeeId"] = driver?["ShiftEmployeeId"],
                ["DriverEmployee"] = driver == null ? null : Server.Item(driver["EmployeeId"], Name(driver), "Employee"),
                ["DriverEmployeeConfirmed"] = Is(driver?["Confirmed"]),
                ["DriverEmployeeNoShow"] = Is(docketDriver?["NoShow"]),
            };
        }

        /// <summary>The shift's checklist templates, named from "ChecklistTemplates".</summary>
        IEnumerable<JObject> Templates(JObject shift) => (shift["ChecklistTemplates"] ?? new JArray()).Children<JObject>().Select(t =>
        {
            var id = (int)t["TemplateId"];
            var name = (string)ChecklistData.Template(store, id)["Title"];
            var required = Is(t["RequiredWithDocket"]) ? " (Required)" : Is(t["RequiredForDriver"]) ? " (Required for drivers)" : string.Empty;
            return new JObject { ["TemplateId"] = id, ["Name"] = name, ["FormattedTitle"] = name + required, ["RequiredWithDocket"] = t["RequiredWithDocket"], ["RequiredForDriver"] = t["RequiredForDriver"] };
        });

        public object ShiftPermit(JObject r, JObject me, bool activate)
        {
            var shift = MyShift(me, (int?)r["ShiftId"]);
            var name = (string)Settings["ShiftPermitName"] ?? "permit";
            if (!((bool?)Job(shift)["EnableShiftPermit"] ?? Is(Settings["EnableShiftPermit"]))) throw new RequestRefused($"This shift has no {name}.");
            var active = shift["PermitActivatedDateTime"]?.Type is JTokenType.String && shift["PermitDeactivatedDateTime"]?.Type is not JTokenType.String;
            if (activate && active) throw new RequestRefused($"The {name} is already active.");
            if (!activate && !active) throw new RequestRefused($"The {name} is not active.");
            var when = Text(DateText.Parse(r["ActionDateTime"]) ?? DateTime.Now);
            if (activate)
            {
                shift["PermitActivatedDateTime"] = when;
                shift["PermitDeactivatedDateTime"] = null;
            }
            else shift["PermitDeactivatedDateTime"] = when;
            shift[activate ? "PermitActivation" : "PermitDeactivation"] = new JObject
            {
                ["EmployeeId"] = Id(me), ["Latitude"] = r["Latitude"], ["Longitude"] = r["Longitude"], ["Address"] = r["Address"],
            };
            return true;
        }

        IEnumerable<JObject> Documents(JObject shift) => store.List("ShiftDocuments").Children<JObject>()
            .Where(d => (int?)d["JobId"] == (int?)shift["JobId"] || (int?)d["ShiftId"] == (int?)shift["ShiftId"]);

        public object ShiftDocuments(JObject r, JObject me, string baseUrl) => Documents(MyShift(me, (int?)r["Shift"]?["Id"])).Select(d => new JObject
        {
            ["Document"] = Server.Item(d["DocumentId"], (string)d["Name"], "JobDocument"),
            ["FileName"] = d["FileName"],
            ["DocumentUrl"] = $"{baseUrl}/documents/{d["DocumentId"]}/{d["FileName"]}",
        }).ToList();

        public object DownloadShiftDocument(JObject r, JObject me)
        {
            var record = r["DocumentRecord"] as JObject ?? throw new RequestRefused("Invalid document.");
            var id = (int?)record["Id"];
            if ((string)record["Entity"] == "Checklist")
            {
                var checklist = store.Row("Checklists", "ChecklistId", id) ?? throw new RequestRefused("Checklist not found.");
                if (checklist["ShiftId"]?.Type is JTokenType.Integer) MyShift(me, (int?)checklist["ShiftId"]);
                else if ((int?)checklist["CreatedByEmployeeId"] != Id(me)) throw new RequestRefused("Checklist not found.");
                return ChecklistData.Report(store, checklist);
            }
            var document = store.Row("ShiftDocuments", "DocumentId", id) ?? throw new RequestRefused("Document not found.");
            if (!MyStaff(me).Any(s => Documents(Shift(s)).Contains(document))) throw new RequestRefused("Document not found.");
            var path = store.FilePath((string)document["FileName"]);
            return File.Exists(path) ? File.ReadAllBytes(path) : throw new RequestRefused("Invalid document. Document does not exist.");
        }

        IEnumerable<JObject> Checklists(JObject shift) => store.Rows("Checklists", "ShiftId", (int)shift["ShiftId"]);

        /// <summary>The shift's checklists as list rows, oldest first; a reload first makes their pending reports.</summary>
        public List<JObject> ChecklistItems(JObject shift, JObject me, string baseUrl, bool reload = false) =>
            Checklists(shift).OrderBy(c => (DateTime)c["CreatedDateTime"]).Select(c => { if (reload) c.Remove("ReportPending"); return ChecklistData.Item(store, c, Id(me), baseUrl); }).ToList();

        #endregion

        #region Dockets

        JObject DocketById(JObject me, int? shiftDocketId, out JObject shift, out JObject myStaff)
        {
            var docket = store.Row("Dockets", "ShiftDocketId", shiftDocketId) ?? throw new RequestRefused("Docket not found.");
            shift = store.Row("Shifts", "ShiftId", (int?)docket["ShiftId"]);
            myStaff = MyStaffOn(me, shift) ?? throw new RequestRefused("Docket not found. It is not on one of your shifts.");
            return docket;
        }

        /// <summary>The docket as the docket screens read it, with its shift's header, checklist state and settings.</summary>
        JObject DocketModel(JObject docket)
        {
            var shift = store.Row("Shifts", "ShiftId", (int?)docket["ShiftId"]);
            var job = Job(shift);
            var checklists = Checklists(shift).ToList();
            var templates = Templates(shift).ToList();
            var drivers = store.Rows("ShiftVehicles", "ShiftId", (int)shift["ShiftId"])
                .Select(v => store.Row("ShiftEmployees", "ShiftEmployeeId", (int?)v["DriverShiftEmployeeId"]))
                .Where(d => d != null && Is(d["Confirmed"]) && !Cancelled(shift, d)).ToList();
            var active = shift["PermitActivatedDateTime"]?.Type is JTokenType.String && shift["PermitDeactivatedDateTime"]?.Type is not JTokenType.String;
            var vehicles = docket["Vehicles"].Children<JObject>().ToList();
            var model = new JObject
            {
                ["ShiftDocketId"] = docket["ShiftDocketId"],
                ["ShiftId"] = shift["ShiftId"],
                ["ShiftDate"] = Text(ShiftDate(shift), DateFormat),
                ["ShiftType"] = shift["ShiftType"],
                ["ClosureStartDateTime"] = Text(At(shift, (string)shift["ClosureStart"])),
                ["ClosureFinishDateTime"] = Text(Until(At(shift, (string)shift["ClosureStart"]), (string)shift["ClosureFinish"])),
                ["MOANumber"] = job["MOANumber"],
                ["CompanyName"] = job["Client"],
                ["JobTitle"] = job["JobTitle"],
                ["Location"] = job["Location"],
                ["SiteForeman"] = job["SiteForeman"],
                ["DocketNumber"] = docket["DocketNumber"],
                ["ContactEmail"] = job["ContactEmail"],
                ["SupervisorEmail"] = docket["SupervisorEmail"] ?? job["SupervisorEmail"],
                ["PurchaseOrderNumber"] = docket["PurchaseOrderNumber"],
                ["Comment"] = docket["Comment"],
                ["HasIncompleteChecklists"] = checklists.Any(c => !ChecklistData.Submitted(c)),
                ["MissingRequiredChecklists"] = new JArray(templates.Where(t => Is(t["RequiredWithDocket"]) && !Is(t["RequiredForDriver"]))
                    .Where(t => checklists.All(c => (int?)c["TemplateId"] != (int)t["TemplateId"])).Select(t => (string)t["FormattedTitle"])),
                ["MissingRequiredDriverChecklists"] = new JArray(templates.Where(t => Is(t["RequiredForDriver"])).SelectMany(t => drivers
                    .Where(d => checklists.All(c => (int?)c["TemplateId"] != (int)t["TemplateId"] || (int?)c["CreatedByEmployeeId"] != (int?)d["EmployeeId"]))
                    .Select(d => new JObject
                    {
                        ["DriverShiftEmployeeId"] = d["ShiftEmployeeId"],
                        ["DriverEmployeeId"] = d["EmployeeId"],
                        ["ChecklistTemplateId"] = t["TemplateId"],
                        ["FormattedDriverChecklistTemplateName"] = $"{t["Name"]} (Driver: {Name(d)})",
                    }))),
                ["PendingApprovalChecklists"] = new JArray(checklists.Where(c => ChecklistData.Submitted(c) && Is(ChecklistData.Template(store, (int?)c["TemplateId"])["ApprovalRequired"]) && !Is(c["Approved"])).Select(c => (string)c["Name"])),
                ["ShiftPermitName"] = Settings["ShiftPermitName"],
                ["ShiftPermitDeactivationPending"] = active,
                ["WorkTypes"] = new JArray(store.List("WorkTypes").Children<JObject>().Select(p => Server.Phrase((int)p["Id"], (string)p["Text"]))),
                ["Equipments"] = new JArray(store.List("Equipments").Children<JObject>().Select(p => Server.Phrase((int)p["Id"], (string)p["Text"]))),
                ["Approved"] = Is(docket["Approved"]),
                ["ApprovedBy"] = docket["ApprovedBy"],
                ["ApprovedDate"] = Clock(shift, docket["ApprovedMinutes"]),
                ["SupervisorNotAvailable"] = Is(docket["SupervisorNotAvailable"]),
                ["Rating"] = docket["Rating"],
                ["RatingComments"] = docket["RatingComments"],
                ["RowVersion"] = Version(docket),
                ["Employees"] = new JArray(docket["Employees"].Children<JObject>().Select(e => DocketEmployee(e, shift))),
                ["Vehicles"] = new JArray(vehicles.Select(v =>
                {
                    var shiftVehicle = ShiftVehicle(store.Row("ShiftVehicles", "ShiftVehicleId", (int?)v["ShiftVehicleId"]), docket);
                    return new JObject
                    {
                        ["ShiftDocketVehicleId"] = v["ShiftDocketVehicleId"],
                        ["Type"] = shiftVehicle["Type"],
                        ["Rego"] = shiftVehicle["Rego"],
                        ["Driver"] = shiftVehicle["DriverEmployee"]?["Name"],
                        ["RoofMountedArrowBoard"] = shiftVehicle["RoofMountedArrowBoard"],
                        ["RoofMountedArrowBoardUsed"] = v["RoofMountedArrowBoardUsed"],
                        ["RowVersion"] = Version(v),
                    };
                })),
                ["Boards"] = new JArray(docket["Boards"].Children<JObject>().Select(b =>
                {
                    var board = store.Row("ArrowBoards", "ArrowBoardId", (int?)store.Row("ShiftArrowBoards", "ShiftArrowBoardId", (int?)b["ShiftArrowBoardId"])["ArrowBoardId"]);
                    return new JObject { ["ShiftDocketArrowBoardId"] = b["ShiftDocketArrowBoardId"], ["Type"] = board["Type"], ["Rego"] = board["Rego"], ["RowVersion"] = Version(b) };
                })),
                ["AfterCares"] = new JArray(docket["AfterCares"].Children<JObject>().Select(a => new JObject
                {
                    ["ShiftDocketAfterCareId"] = a["ShiftDocketAfterCareId"],
                    ["ShiftDocketArrowBoardId"] = a["ShiftDocketArrowBoardId"],
                    ["ShiftDocketVehicleId"] = a["ShiftDocketVehicleId"],
                    ["ShiftDocketVehicleRego"] = vehicles.Where(v => (int?)v["ShiftDocketVehicleId"] == (int?)a["ShiftDocketVehicleId"])
                        .Select(v => store.Row("Vehicles", "VehicleId", (int?)store.Row("ShiftVehicles", "ShiftVehicleId", (int?)v["ShiftVehicleId"])["VehicleId"])["Rego"]).FirstOrDefault(),
                    ["Equipment"] = a["Equipment"],
                    ["EquipmentId"] = a["EquipmentId"],
                    ["PickupDate"] = (int?)a["PickupDayOffset"] is int days ? Text(ShiftDate(shift).AddDays(days), DateFormat) : null,
                    ["Quantity"] = a["Quantity"],
                    ["Replacement"] = Is(a["Replacement"]),
                    ["EnableQuantity"] = Is(a["EnableQuantity"]),
                    ["RowVersion"] = Version(a),
                })),
            };
            model["HasPendingApprovalChecklists"] = ((JArray)model["PendingApprovalChecklists"]).Count > 0;
            foreach (var setting in ((JObject)store.Data["DocketSettings"]).Properties()) model[setting.Name] = setting.Value.DeepClone();
            return model;
        }

        JObject DocketEmployee(JObject e, JObject shift)
        {
            var staff = store.Row("ShiftEmployees", "ShiftEmployeeId", (int?)e["ShiftEmployeeId"]);
            var hire = Is(staff["Hire"]);
            var scheduled = SiteStart(shift, staff);
            var start = Clock(shift, e["StartMinutes"]);
            var finish = Clock(shift, e["FinishMinutes"]);
            var breakStart = Clock(shift, e["BreakStartMinutes"]);
            return new JObject
            {
                ["ShiftDocketEmployeeId"] = e["ShiftDocketEmployeeId"],
                ["ShiftEmployeeId"] = e["ShiftEmployeeId"],
                ["EmployeeName"] = hire ? $"{(string)e["EmployeeName"] ?? Name(staff)} ({staff["HireCompany"]})" : Name(staff),
                ["Hire"] = hire,
                ["CanEditHireEmployeeName"] = hire,
                ["NoShow"] = Is(e["NoShow"]),
                ["WorkTypeId"] = e["WorkTypeId"],
                ["BreakMinutes"] = e["BreakMinutes"],
                ["StartDateTime"] = Text(start),
                ["FinishDateTime"] = Text(finish),
                ["BreakStartDateTime"] = Text(breakStart),
                ["StartOffset"] = Offset(start),
                ["FinishOffset"] = Offset(finish),
                ["BreakStartOffset"] = Offset(breakStart),
                ["DefaultStartDate"] = Text(scheduled),
                ["DefaultFinishDate"] = Text(Until(scheduled, (string)shift["FinishTime"]) ?? scheduled),
                ["DefaultBreakStartDate"] = Text(scheduled.AddHours(4)),
                ["ScheduleStartDateTime"] = scheduled,
                ["TimeZone"] = Settings["TimeZone"],
                ["RowVersion"] = Version(e),
            };
        }

        int NextChildId(string list, string idField) => store.List("Dockets").Children<JObject>()
            .SelectMany(d => (d[list] ?? new JArray()).Children<JObject>()).Select(x => (int?)x[idField] ?? 0).DefaultIfEmpty(0).Max() + 1;

        /// <summary>Whether the employee may change the docket, as the shift screen decides; a creator change says so.</summary>
        (bool allowed, bool creatorChanged) EditRight(JObject docket, JObject shift, JObject me, JObject myStaff)
        {
            if ((int?)docket["CreatedByEmployeeId"] == Id(me)) return (true, false);
            if (Is(Settings["RestrictDocketEditToCreatedBy"]) || Linked(shift)) return (false, true);
            var role = (string)myStaff["Role"];
            return (role == "Supervisor" || role == "TeamLeader" && Staff(shift).All(s => (string)s["Role"] != "Supervisor"), false);
        }

        public object CreateShiftAndEmployeeDocket(JObject r, JObject me)
        {
            var shift = MyShift(me, (int?)r["ShiftId"]);
            var myStaff = MyStaffOn(me, shift);
            if (Cancelled(shift, myStaff)) throw new RequestRefused("This shift has been cancelled.");
            if (Docket(shift) != null) throw new RequestRefused("A docket has already been created for this shift.");
            if (Is(Settings["PreventDocketBeforeShiftStart"]) && SiteStart(shift, myStaff) > DateTime.Now) throw new RequestRefused("The docket can't be created before the shift starts.");
            var role = (string)myStaff["Role"];
            var allowed = Linked(shift)
                ? OwnTeam(shift)
                : role == "Supervisor" || role == "TeamLeader" && Staff(shift).All(s => (string)s["Role"] != "Supervisor")
                  || Is(Settings["DocketPerEmployee"]) || Is(Settings["CanCreateDocket"]) || Is(Settings["CreateOwnDocket"]);
            if (!allowed) throw new RequestRefused("You are not allowed to create the docket for this shift.");

            int employeeId = NextChildId("Employees", "ShiftDocketEmployeeId"), vehicleId = NextChildId("Vehicles", "ShiftDocketVehicleId"), boardId = NextChildId("Boards", "ShiftDocketArrowBoardId");
            var docket = new JObject
            {
                ["ShiftDocketId"] = store.NextId("Dockets", "ShiftDocketId"),
                ["ShiftId"] = shift["ShiftId"],
                ["CreatedByEmployeeId"] = Id(me),
                ["CreatedDateTime"] = Text(DateTime.Now),
                ["Version"] = 1,
                ["Employees"] = new JArray(Staff(shift).Where(s => !Cancelled(shift, s) && !Is(s["Declined"])).Select(s => new JObject
                {
                    ["ShiftDocketEmployeeId"] = employeeId++, ["ShiftEmployeeId"] = s["ShiftEmployeeId"], ["WorkTypeId"] = s["WorkTypeId"], ["Version"] = 1,
                })),
                ["Vehicles"] = new JArray(store.Rows("ShiftVehicles", "ShiftId", (int)shift["ShiftId"]).Select(v => new JObject
                {
                    ["ShiftDocketVehicleId"] = vehicleId++, ["ShiftVehicleId"] = v["ShiftVehicleId"], ["Version"] = 1,
                })),
                ["Boards"] = new JArray(store.Rows("ShiftArrowBoards", "ShiftId", (int)shift["ShiftId"]).Select(b => new JObject
                {
                    ["ShiftDocketArrowBoardId"] = boardId++, ["ShiftArrowBoardId"] = b["ShiftArrowBoardId"], ["Version"] = 1,
                })),
                ["AfterCares"] = new JArray(),
            };
            store.List("Dockets").Add(docket);
            return DocketModel(docket);
        }

        public object GetShiftDocket(JObject r, JObject me) => DocketModel(DocketById(me, (int?)r["ShiftDocketId"], out _, out _));

        public object SaveShiftDocket(JObject r, JObject me)
        {
            var docket = DocketById(me, (int?)r["ShiftDocketId"], out var shift, out var myStaff);
            JObject Answer(string error, bool concurrency = false, bool creatorChanged = false) => new()
            {
                ["Saved"] = error == null, ["Error"] = error, ["ConcurrencyError"] = concurrency, ["DocketCreatedByChanged"] = creatorChanged,
            };
            if (Is(docket["Approved"])) return Answer("This docket has already been approved and can't be changed.");
            var (allowed, creatorChanged) = EditRight(docket, shift, me, myStaff);
            if (creatorChanged) return Answer($"This docket is now edited by {store.EmployeeName(docket["CreatedByEmployeeId"])}. Your changes were not saved.", creatorChanged: true);
            if (!allowed) return Answer("You are not allowed to edit this docket.");
            if ((string)r["RowVersion"] != Version(docket)) return Answer("This docket has been changed by another user. It will be reloaded with their changes.", concurrency: true);

            foreach (var field in new[] { "DocketNumber", "PurchaseOrderNumber", "Comment" }) docket[field] = r[field];
            JObject Child(string list, string idField, JToken id) => docket[list].Children<JObject>().FirstOrDefault(x => id != null && (int?)x[idField] == (int?)id);
            foreach (var sent in (r["Employees"] ?? new JArray()).Children<JObject>())
            {
                if (Child("Employees", "ShiftDocketEmployeeId", sent["ShiftDocketEmployeeId"]) is not JObject e) continue;
                var noShow = Is(sent["NoShow"]);
                e["NoShow"] = noShow;
                e["WorkTypeId"] = noShow ? null : sent["WorkTypeId"];
                e["BreakMinutes"] = noShow ? null : sent["BreakMinutes"];
                e["StartMinutes"] = noShow ? null : MinutesOf(shift, DateText.Parse(sent["StartDateTime"]));
                e["FinishMinutes"] = noShow ? null : MinutesOf(shift, DateText.Parse(sent["FinishDateTime"]));
                e["BreakStartMinutes"] = noShow ? null : MinutesOf(shift, DateText.Parse(sent["BreakStartDateTime"]));
                var hireName = ((string)sent["EmployeeName"])?.Trim();
                if (Is(store.Row("ShiftEmployees", "ShiftEmployeeId", (int?)e["ShiftEmployeeId"])["Hire"]) && !string.IsNullOrEmpty(hireName))
                    e["EmployeeName"] = hireName.Contains(" (") ? hireName[..hireName.LastIndexOf(" (")] : hireName;
                Bump(e);
            }
            foreach (var sent in (r["Vehicles"] ?? new JArray()).Children<JObject>())
            {
                if (Child("Vehicles", "ShiftDocketVehicleId", sent["ShiftDocketVehicleId"]) is not JObject v) continue;
                v["RoofMountedArrowBoardUsed"] = sent["RoofMountedArrowBoardUsed"];
                Bump(v);
            }
            foreach (var sent in (r["AfterCares"] ?? new JArray()).Children<JObject>())
            {
                var a = Child("AfterCares", "ShiftDocketAfterCareId", sent["ShiftDocketAfterCareId"]);
                if (Is(sent["Deleted"])) { a?.Remove(); continue; }
                if (a == null)
                {
                    a = new JObject { ["ShiftDocketAfterCareId"] = NextChildId("AfterCares", "ShiftDocketAfterCareId"), ["Version"] = 0 };
                    ((JArray)docket["AfterCares"]).Add(a);
                }
                foreach (var field in new[] { "ShiftDocketArrowBoardId", "ShiftDocketVehicleId", "EquipmentId", "Quantity", "Replacement", "EnableQuantity" }) a[field] = sent[field];
                a["Equipment"] = Phrase("Equipments", (int?)sent["EquipmentId"]) ?? sent["Equipment"];
                a["PickupDayOffset"] = DateText.Parse(sent["PickupDate"]) is DateTime pickup ? (int)(pickup.Date - ShiftDate(shift)).TotalDays : null;
                Bump(a);
            }
            Bump(docket);
            docket["LastSavedByEmployeeId"] = Id(me);
            return Answer(null);
        }

        public object ApproveShiftDocket(JObject r, JObject me)
        {
            var docket = DocketById(me, (int?)r["ShiftDocketId"], out var shift, out _);
            var settings = (JObject)store.Data["DocketSettings"];
            if (Is(docket["Approved"])) throw new RequestRefused("This docket has already been approved.");
            var notAvailable = Is(r["SupervisorNotAvailable"]);
            if (!notAvailable && string.IsNullOrWhiteSpace((string)r["ApprovedBy"])) throw new RequestRefused("Approved By is required.");
            if (!notAvailable && !Is(r["VerbalApproval"]) && string.IsNullOrEmpty((string)r["Signature"])) throw new RequestRefused("The supervisor's signature is required.");
            if (!notAvailable && Is(r["VerbalApproval"]) && string.IsNullOrWhiteSpace((string)r["SignatureNotAvailableReason"])) throw new RequestRefused("Signature not available reason is required.");
            if (notAvailable && Is(settings["DocketSupervisorNotAvailableReasonCode"])
                && (string.IsNullOrWhiteSpace((string)r["ApprovalCode"]) || string.IsNullOrWhiteSpace((string)r["NotAvailableReason"])))
                throw new RequestRefused("Approval code and not available reason are required.");
            if ((int?)r["Rating"] is int rating && (rating < 1 || rating > (int)settings["ShiftDocketMaxRating"])) throw new RequestRefused("Invalid rating.");

            docket["Approved"] = true;
            docket["SupervisorNotAvailable"] = notAvailable;
            docket["ApprovedBy"] = notAvailable ? null : r["ApprovedBy"];
            docket["ApprovedMinutes"] = MinutesOf(shift, DateText.Parse(r["ApprovedDateTime"]) ?? DateTime.Now);
            docket["ApprovedByEmployeeId"] = Id(me);
            foreach (var field in new[] { "SupervisorEmail", "VerbalApproval", "SignatureNotAvailableReason", "Signature", "Rating", "RatingComments", "ApprovalCode", "NotAvailableReason", "Latitude", "Longitude", "Address" })
                if (r[field] != null && r[field].Type != JTokenType.Null) docket[field] = r[field];
            Bump(docket);
            return true;
        }

        public object TakeOverLinkedShiftDocket(JObject r, JObject me)
        {
            JObject Answer(string error) => new() { ["TakenOver"] = error == null, ["ErrorMessage"] = error };
            var docket = store.Row("Dockets", "ShiftDocketId", (int?)r["Id"]);
            if (docket == null) return Answer("The linked shift has no docket to take over.");
            var shift = store.Row("Shifts", "ShiftId", (int?)docket["ShiftId"]);
            var myStaff = MyStaffOn(me, shift) ?? throw new RequestRefused("Docket not found. It is not on one of your shifts.");
            if (!Linked(shift)) return Answer("Only the docket of a linked shift can be taken over.");
            if ((string)myStaff["Role"] != "Supervisor") return Answer("Only the shift's supervisor can take over the docket.");
            if (Is(docket["Approved"])) return Answer("The docket has already been approved.");
            if ((int?)docket["CreatedByEmployeeId"] == Id(me)) return Answer("You already edit this docket.");
            docket["CreatedByEmployeeId"] = Id(me);
            Bump(docket);
            return Answer(null);
        }

        #endregion

        #region SMS

        static DateTime Sent(JObject sms) => Today.AddDays((int)sms["DayOffset"]).Add(TimeSpan.ParseExact((string)sms["SendTime"], @"hh\:mm", CultureInfo.InvariantCulture));

        JObject SMSModel(JObject sms) => new()
        {
            ["SMSId"] = sms["SMSId"],
            ["SendDateTime"] = Sent(sms),
            ["MessageType"] = sms["MessageType"],
            ["SMS"] = sms["SMS"],
            ["RequiresAcknowledgement"] = Is(sms["RequiresAcknowledgement"]),
            ["Acknowledged"] = Is(sms["Acknowledged"]),
            ["AcknowledgedDateTime"] = Is(sms["Acknowledged"]) ? Sent(sms).AddMinutes((double?)sms["AcknowledgedAfterMinutes"] ?? 0) : null,
            ["ShiftEmployeeId"] = sms["ShiftEmployeeId"],
            ["ShiftId"] = store.Row("ShiftEmployees", "ShiftEmployeeId", (int?)sms["ShiftEmployeeId"])?["ShiftId"],
        };

        public object GetEmployeeSMSes(JObject me)
        {
            return new JObject
            {
                ["EmployeeId"] = Id(me),
                ["EmployeeName"] = me["EmployeeName"],
                ["SMSes"] = new JArray(store.Rows("SMSMessages", "EmployeeId", Id(me)).OrderByDescending(Sent).Select(SMSModel)),
            };
        }

        public object AcknowledgeSMS(JObject r, JObject me)
        {
            var sms = store.Rows("SMSMessages", "EmployeeId", Id(me)).FirstOrDefault(s => (int?)s["SMSId"] == ((int?)r["SMSId"] ?? (int?)r["Id"]))
                ?? throw new RequestRefused("Message not found.");
            JObject Answer(string error) => new() { ["SMSId"] = sms["SMSId"], ["Acknowledged"] = error == null, ["AcknowledgedDateTime"] = SMSModel(sms)["AcknowledgedDateTime"], ["ErrorMessage"] = error };
            if (Is(sms["Acknowledged"])) return Answer("This message has already been acknowledged.");
            if (!Is(sms["RequiresAcknowledgement"])) return Answer("This message does not need to be acknowledged.");
            sms["Acknowledged"] = true;
            sms["AcknowledgedAfterMinutes"] = (int)(DateTime.Now - Sent(sms)).TotalMinutes;
            if (store.Row("ShiftEmployees", "ShiftEmployeeId", (int?)sms["ShiftEmployeeId"]) is JObject staff) staff["Acknowledged"] = true;
            return Answer(null);
        }

        #endregion
    }
}
