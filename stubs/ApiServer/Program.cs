// The server stand-in for the company's API server (see README).
var app = WebApplication.CreateBuilder(args).Build();
app.Run();
