// Stands in for the company's API server, which is not here: an ASP.NET Core minimal API on a loopback
// address that answers the app's endpoints from its own data (data.json beside this file), in the app's
// APIResult envelope, changing that data in memory as requests come in.
using ApiServer;

var app = Server.Create(args);
app.Run();

namespace ApiServer
{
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
            MapAccount(app, store);
            MapShift(app, store);
            MapChecklist(app, store);
            MapEmployee(app, store);
            return app;
        }

        static void MapAccount(WebApplication app, Store store)
        {
            app.MapPost("/api/Shift/GetApiUrl", async ctx =>
            {
                var request = await Body(ctx);
                var company = store.Company((string)request["Company"]);
                await Ok(ctx, new { APIUrl = company == null ? string.Empty : $"{ctx.Request.Scheme}://{ctx.Request.Host}" });
            });
            app.MapPost("/Token", async ctx =>
            {
                var form = await ctx.Request.ReadFormAsync();
                var employee = store.Employees.FirstOrDefault(e => string.Equals((string)e["UserName"], form["username"], StringComparison.OrdinalIgnoreCase));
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
            app.MapPost("/api/Notification/RegisterToAzureNH", async ctx =>
            {
                var installation = await Body(ctx);
                if (string.IsNullOrEmpty((string)installation["InstallationId"]) || string.IsNullOrEmpty((string)installation["PushChannel"]))
                {
                    await Fail(ctx, "Installation id and push channel are required.");
                    return;
                }
                lock (store) store.Installations[(string)installation["InstallationId"]] = installation;
                await Ok(ctx, true);
            });
            app.MapPost("/api/UI/AppSetupModel", async ctx => await Ok(ctx, store.CompanyOf(store.EmployeeFor(ctx))["AppSetup"]));
            app.MapGet("/api/UI/GetTCAppSetupLastUpdatedDateTime", async ctx => await Ok(ctx, (string)store.CompanyOf(store.EmployeeFor(ctx))["AppSetupLastUpdated"]));
            app.MapPost("/api/User/GetUserProfile", async ctx =>
            {
                var employee = store.EmployeeFor(ctx);
                await Ok(ctx, new
                {
                    UserName = (string)employee["UserName"],
                    EmployeeId = (int)employee["EmployeeId"],
                    EmployeeName = (string)employee["EmployeeName"],
                    APIVersion = typeof(Server).Assembly.GetName().Version.ToString(),
                    ShowAppLeaveRequest = (bool)store.CompanyOf(employee)["AppSetup"]["ShowAppLeaveRequest"]
                });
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

        #endregion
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

        public JObject Company(string name) => Data["Companies"].Children<JObject>().FirstOrDefault(c => string.Equals((string)c["Name"], name?.Trim(), StringComparison.OrdinalIgnoreCase));

        public JObject CompanyOf(JObject employee) => Company((string)employee["Company"]);

        /// <summary>The employee whose bearer token the request carries, or null.</summary>
        public JObject EmployeeFor(HttpContext ctx)
        {
            var header = (string)ctx.Request.Headers.Authorization;
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            lock (this)
            {
                if (!Tokens.TryGetValue(header.Substring(7).Trim(), out var id)) return null;
                return Employees.FirstOrDefault(e => (int)e["EmployeeId"] == id);
            }
        }

        /// <summary>Next id for a new record of a list, one past the largest id field given.</summary>
        public int NextId(string list, string idField) => List(list).Select(x => (int?)x[idField] ?? 0).DefaultIfEmpty(0).Max() + 1;

        /// <summary>A file kept beside data.json (documents, uploaded photos).</summary>
        public string FilePath(string name) => Path.Combine(Folder, "files", Path.GetFileName(name));
    }
}
