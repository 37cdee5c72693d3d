// Stands in for the company's API server, which is not here: an ASP.NET Core minimal API on a loopback
// address that answers the app's endpoints from its own data (data.json beside this file), in the app's
// APIResult envelope, changing that data in memory as requests come in. This file: the start, the account
// endpoints (Token, Shift/GetApiUrl, Notification/RegisterToAzureNH, UI, User), the envelope and the store.
using ApiServer;

var app = Server.Create(args);
app.Run();

namespace ApiServer
{
    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public static partial class Server
    {
        /// <summary>
        /// Builds the server: `--urls` picks the address (default http://127.0.0.1:5080), `--data` the data file.
        /// </summary>
        public static WebApplication Create(string[] args, string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var store = new Store(dataFile ?? builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            app.Use(async (ctx, next) =>
            {
                // Each company's API is its own, under the company's name (/demo/Token, /demo/api/...), the address
                // GetApiUrl answers; the root is the bootstrap server the app asks for that address.
                var parts = (ctx.Request.Path.Value ?? string.Empty).Split('/', 3);
                JObject company = null;
                if (parts.Length == 3)
                    lock (store) company = store.Company(parts[1]);
                if (company != null)
                {
                    ctx.Request.PathBase = "/" + parts[1];
                    ctx.Request.Path = "/" + parts[2];
                }
                // Every api call but the company lookup and push registration carries a bearer token.
                var path = ctx.Request.Path.Value ?? string.Empty;
                if (path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase)
                    && !path.Equals("/api/Shift/GetApiUrl", StringComparison.OrdinalIgnoreCase)
                    && !path.Equals("/api/Notification/RegisterToAzureNH", StringComparison.OrdinalIgnoreCase)
                    && store.EmployeeFor(ctx) == null)
                {
                    ctx.Response.StatusCode = 401;
                    return;
                }
                await next();
            });
            app.UseRouting();
            MapAccount(app, store);
            MapShift(app, store);
            MapChecklist(app, store);
            MapEmployee(app, store);
            return app;
        }

        static void MapAccount(WebApplication app, Store store)
        {
            MapAction(app, store, "POST", "/api/Shift/GetApiUrl", (ctx, me, body) => new
            {
                APIUrl = store.Company((string)body["Company"]) is JObject company ? $"{BaseUrl(ctx)}/{Uri.EscapeDataString((string)company["Name"])}" : string.Empty
            });
            // A user gets a token only from the API of their own company: anywhere else the user name is not known.
            app.MapPost("/Token", async ctx =>
            {
                var form = await ctx.Request.ReadFormAsync();
                var employee = store.Employees.FirstOrDefault(e => string.Equals((string)e["UserName"], form["username"], StringComparison.OrdinalIgnoreCase) && store.OfCompanyAsked(e, ctx));
                if ((string)form["grant_type"] != "password" || employee == null || (string)employee["Password"] != form["password"])
                {
                    ctx.Response.StatusCode = 400;
                    await Json(ctx, new { error = "invalid_grant", error_description = "The user name or password is incorrect." });
                    return;
                }
                var token = Guid.NewGuid().ToString("N");
                lock (store) store.Tokens[token] = (int)employee["EmployeeId"];
                await Json(ctx, new { access_token = token, token_type = "bearer", expires_in = 86400, refresh_token = Guid.NewGuid().ToString("N"), employee_id = ((int)employee["EmployeeId"]).ToString() });
            });
            // The app reads the answer as a bool: a refusal carries false.
            MapAction(app, store, "POST", "/api/Notification/RegisterToAzureNH", (ctx, me, installation) =>
            {
                if (string.IsNullOrEmpty((string)installation["InstallationId"]) || string.IsNullOrEmpty((string)installation["PushChannel"]))
                    throw new RequestRefused("Installation id and push channel are required.");
                store.Installations[(string)installation["InstallationId"]] = installation;
                return true;
            }, false);
            MapAction(app, store, "POST", "/api/UI/AppSetupModel", (ctx, me, body) => store.CompanyOf(me)["AppSetup"]);
            MapAction(app, store, "POST", "/api/User/GetUserProfile", (ctx, me, body) => new
            {
                UserName = (string)me["UserName"],
                EmployeeId = (int)me["EmployeeId"],
                EmployeeName = (string)me["EmployeeName"],
                APIVersion = typeof(Server).Assembly.GetName().Version.ToString(),
                ShowAppLeaveRequest = (bool)store.CompanyOf(me)["AppSetup"]["ShowAppLeaveRequest"]
            });
        }

        #region Envelope and request helpers

        public static async Task<JObject> Body(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }

        public static Task Json(HttpContext ctx, object value)
        {
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(JsonConvert.SerializeObject(value));
        }

        /// <summary>The app's envelope for a successful call.</summary>
        public static Task Ok(HttpContext ctx, object model) => Json(ctx, new { IsSuccess = true, Model = model, ScriptException = (object)null });

        /// <summary>The app's envelope for a refused call: the app shows the message. model is the answer type's default where it is not nullable (a bool's false).</summary>
        public static Task Fail(HttpContext ctx, string message, object model = null) => Json(ctx, new { IsSuccess = false, Model = model, ScriptException = new { Message = message, UnAuthorizedAccess = false } });

        /// <summary>The address of the company's API the request asks, for the URLs its answers carry.</summary>
        public static string BaseUrl(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}{ctx.Request.PathBase}";

        /// <summary>
        /// Maps one action: reads the JSON body (a multipart form stays on the request), computes the reply under
        /// the store's lock and answers in the envelope; a RequestRefused becomes a refusal (with refusedModel as its
        /// model: an answer type that is not nullable, a bool, is read as false).
        /// </summary>
        public static void MapAction(WebApplication app, Store store, string verb, string route, Func<HttpContext, JObject, JObject, object> handler, object refusedModel = null)
        {
            app.MapMethods(route, new[] { verb }, async ctx =>
            {
                var body = new JObject();
                if (ctx.Request.HasFormContentType)
                    await ctx.Request.ReadFormAsync();
                else if (verb == "POST")
                    body = await Body(ctx);
                object model = null;
                string refusal = null;
                lock (store)
                {
                    try { model = handler(ctx, store.EmployeeFor(ctx), body); }
                    catch (RequestRefused ex) { refusal = ex.Message; }
                }
                await (refusal == null ? Ok(ctx, model) : Fail(ctx, refusal, refusedModel));
            });
        }

        /// <summary>The app's LinkedItem: a record named by id, name and entity.</summary>
        public static JObject Item(JToken id, string name, string entity, string signature = null) => new() { ["Id"] = id, ["Name"] = name, ["Entity"] = entity, ["Signature"] = signature };

        /// <summary>The app's PhraseItemModel: a choice of a list.</summary>
        public static JObject Phrase(int id, string text) => new() { ["Id"] = id, ["Text"] = text, ["FormattedText"] = text, ["Value"] = id.ToString(), ["Selected"] = false };

        #endregion
    }

    /// <summary>A request the server turns down: the app shows the message (ScriptException.Message).</summary>
    public class RequestRefused : Exception
    {
        public RequestRefused(string message) : base(message) { }
    }

    /// <summary>
    /// Dates as the app writes and reads them (its Constants formats: day first, as en-AU shows them); read leniently.
    /// DateTime members travel as ISO; a UTC one is read as local time.
    /// </summary>
    public static class DateText
    {
        public const string DateFormat = "dd/MM/yyyy", TimeFormat = "HH:mm", DateTimeFormat = "dd/MM/yyyy HH:mm";
        static readonly string[] Formats =
        {
            "dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy HH:mm", "dd/MM/yyyy h:mm tt", "dd/MM/yyyy hh:mm tt", "dd/MM/yyyy", "d/M/yyyy H:mm", "d/M/yyyy",
            "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "dd-MM-yyyy", "dd MMM yyyy", "dd MMM yyyy HH:mm",
        };

        public static DateTime? Parse(JToken token)
        {
            if (token?.Type == JTokenType.Date)
            {
                var date = (DateTime)token;
                return date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
            }
            var text = ((string)token)?.Trim();
            if (string.IsNullOrEmpty(text))
                return null;
            if (DateTime.TryParseExact(text, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var exact))
                return exact;
            foreach (var culture in new[] { CultureInfo.GetCultureInfo("en-AU"), CultureInfo.InvariantCulture })
                if (DateTime.TryParse(text, culture, DateTimeStyles.None, out var parsed))
                    return parsed;
            return null;
        }

        /// <summary>A date as text in one of the app's formats (date and time unless given); null stays null.</summary>
        public static string Text(DateTime? value, string format = DateTimeFormat) => value?.ToString(format, CultureInfo.InvariantCulture);

        /// <summary>A date in the data given as days from today and a time of day ("07:30").</summary>
        public static DateTime FromOffset(JToken dayOffset, JToken time) =>
            DateTime.Today.AddDays((int?)dayOffset ?? 0).Add(TimeSpan.Parse((string)time ?? "00:00", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The server's state: data.json loaded once, then changed in memory; issued tokens and push installations.
    /// </summary>
    public class Store
    {
        public JObject Data { get; }
        public string Folder { get; }
        public Dictionary<string, int> Tokens { get; } = new();
        public Dictionary<string, JObject> Installations { get; } = new();

        public Store(string dataFile)
        {
            Folder = Path.GetDirectoryName(Path.GetFullPath(dataFile));
            Data = JObject.Parse(File.ReadAllText(dataFile));
        }

        public IEnumerable<JObject> Employees => Data["Employees"].Children<JObject>();

        public JArray List(string name) => (JArray)(Data[name] ??= new JArray());

        /// <summary>The records of a list whose id field holds the id (none for a null id).</summary>
        public IEnumerable<JObject> Rows(string list, string field, int? id) => List(list).Children<JObject>().Where(x => id != null && (int?)x[field] == id);

        public JObject Row(string list, string field, int? id) => Rows(list, field, id).FirstOrDefault();

        public JObject Employee(JToken id) => Row("Employees", "EmployeeId", (int?)id);

        public string EmployeeName(JToken id) => (string)Employee(id)?["EmployeeName"];

        public JObject Company(string name) => Data["Companies"].Children<JObject>().FirstOrDefault(c => string.Equals((string)c["Name"], name?.Trim(), StringComparison.OrdinalIgnoreCase));

        public JObject CompanyOf(JObject employee) => Company((string)employee["Company"]);

        /// <summary>Whether the employee belongs to the company whose API the request asks (its path starts with the company's name).</summary>
        public bool OfCompanyAsked(JObject employee, HttpContext ctx) => CompanyOf(employee) is JObject company && company == Company(ctx.Request.PathBase.Value?.TrimStart('/'));

        /// <summary>The employee whose bearer token the request carries, to their own company's API, or null.</summary>
        public JObject EmployeeFor(HttpContext ctx)
        {
            var header = (string)ctx.Request.Headers.Authorization;
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            lock (this)
            {
                return Tokens.TryGetValue(header.Substring(7).Trim(), out var id) && Employee(id) is JObject employee && OfCompanyAsked(employee, ctx) ? employee : null;
            }
        }

        /// <summary>Next id for a new record of a list, one past the largest id field given.</summary>
        public int NextId(string list, string idField) => List(list).Select(x => (int?)x[idField] ?? 0).DefaultIfEmpty(0).Max() + 1;

        /// <summary>A file kept beside data.json (documents, uploaded photos).</summary>
        public string FilePath(string name) => Path.Combine(Folder, "files", Path.GetFileName(name));
    }
}
