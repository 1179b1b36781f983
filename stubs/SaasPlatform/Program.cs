// Stand-in for the SAAS platform the program's SDK clients (stubs/Torlador.SDK, through 023's SDK services) talk to:
// - the SDK sign-in: POST /sdk/login with the client authorization it accepts (--Authorization) gives a token that signs
//   every later call;
// - the job server: registers hosts (the intervals of their heartbeat and job loading) and jobs, hands a host its jobs and
//   their content, and keeps the notices and logs the hosts send of their jobs;
// - the message registrations (message types, publishers, subscribers, unsubscribes, publishes) the hosts' SDK fallback sends.
// Jobs for a host are added by the platform's operators: POST /admin/jobs; POST /admin/jobs/{key}/actions sends the job's host a
// job action (015 JobActionType: Load, Execution, ...) as a job action message, published through a message server (MessageBus.cs;
// its HTTP end: "messageServer" of the call, or the setting MessageServer); GET /admin/{logins|hosts|jobs|notices|logs|messages|actions}
// lists what it holds. Everything is kept in memory.
// Start: dotnet run --project stubs/SaasPlatform -- --urls http://127.0.0.1:5200
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var authorization = app.Configuration["Authorization"] ?? "Basic bWVsYmV0cm86c3RhbmQtaW4=";
var messageServer = app.Configuration["MessageServer"] ?? "http://127.0.0.1:5000/message";
var tokens = new ConcurrentDictionary<string, string>();
var lists = new ConcurrentDictionary<string, ConcurrentQueue<JsonObject>>();
var hosts = new ConcurrentDictionary<string, JsonObject>();
var jobs = new ConcurrentDictionary<string, JsonObject>();
long Now() => DateTimeOffset.Now.ToUnixTimeMilliseconds();
JsonObject Keep(string list, JsonObject item)
{
    item["time"] = Now();
    lists.GetOrAdd(list, _ => new ConcurrentQueue<JsonObject>()).Enqueue(item);
    return item;
}
JsonObject Job(JsonNode key) => key != null && jobs.TryGetValue(key.ToString(), out var job) ? job : null;

app.MapPost("/sdk/login", (HttpRequest request, JsonObject body) =>
{
    if (request.Headers.Authorization != authorization)
    {
        return Results.Unauthorized();
    }
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = request.Query["appname"];
    Keep("logins", new JsonObject { ["app"] = tokens[token], ["client"] = body["client"]?.ToString() });
    return Results.Json(new { token });
});

// the SDK calls, signed with a token of the sign-in
var sdk = app.MapGroup("").AddEndpointFilter(async (context, next) =>
    tokens.ContainsKey(context.HttpContext.Request.Headers.Authorization.ToString().Replace("Bearer ", "")) ? await next(context) : Results.Unauthorized());
sdk.MapPost("/job/host/register", (JsonObject body) =>
{
    var key = body["hostKey"].ToString();
    return hosts[key] = new JsonObject { ["hostKey"] = key, ["heartingInterval"] = 120, ["loadJobInterval"] = 600, ["lastHeartTime"] = Now() };
});
sdk.MapPost("/job/host/jobs", (JsonObject body) =>
{
    var job = body["job"].AsObject();
    return jobs[job["key"].ToString()] = (JsonObject)job.DeepClone();
});
sdk.MapPost("/job/list", (JsonObject body) => jobs.Values.Where(job => job["runHostId"]?.ToString() == body["hostId"]?.ToString()).ToArray());
sdk.MapPost("/job/get", (JsonObject body) => Results.Json(Job(body["key"])));
sdk.MapPost("/job/content", (JsonObject body) => Results.Json(Job(body["key"])?["content"]?.ToString()));
sdk.MapPost("/job/notice", (JsonObject body) =>
{
    Keep("notices", (JsonObject)body.DeepClone());
    return Results.Json(Job(body["key"]));
});
sdk.MapPost("/job/log", (JsonObject body) => Keep("logs", (JsonObject)body.DeepClone()) != null);
sdk.MapPost("/message/register", (JsonObject body) => new { success = true, message = "", data = Keep("messages", (JsonObject)body.DeepClone()) });
sdk.MapPost("/message/keys", (JsonObject body) => lists.GetOrAdd("messages", _ => new ConcurrentQueue<JsonObject>())
    .Where(item => item["kind"].ToString() == "publish" && item["hostKey"].ToString() == body["hostKey"].ToString() && !string.IsNullOrEmpty(item["cronExpression"]?.ToString()))
    .Select(item => item["msgKey"].ToString()).ToArray());

// the platform's operators: jobs for a host, and what the platform holds
app.MapPost("/admin/jobs", (JsonObject job) => jobs[job["key"].ToString()] = job);
app.MapPost("/admin/jobs/{key}/actions", async (HttpRequest request, string key, JsonObject body) =>
{
    var action = Keep("actions", new JsonObject { ["key"] = key, ["action"] = body["action"]?.ToString(), ["text"] = body["text"]?.ToString() });
    action["answer"] = await MessageBus.PublishAsync(body["messageServer"]?.ToString() ?? messageServer, $"{request.Scheme}://{request.Host}/notifymessage",
        "Torlador.Melbetro.Job.Messages.JobActionMessage", new() { ["JobKey"] = key, ["Action"] = action["action"], ["Text"] = action["text"] });
    return action;
});
// the message server's answers to the platform's channel
app.MapPost("/notifymessage/{channel}/{messagetype}", () => new { success = true, msg = "" });
app.MapGet("/admin/hosts", () => hosts.Values);
app.MapGet("/admin/jobs", () => jobs.Values);
app.MapGet("/admin/{list}", (string list) => lists.GetOrAdd(list, _ => new ConcurrentQueue<JsonObject>()));
app.Run();
