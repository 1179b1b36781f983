using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using MySql.Data.MySqlClient;
using Xunit;

namespace Tests.P001;

/// <summary>
/// 001's site as the README starts it (Mono, the self-host of Torlador.Melbetro.Web/Site) on a free port of 127.0.0.1,
/// the UI service's sources on the UI source host stand-in (stubs/UISourceHost) where Web.config points it. The settings
/// given pick the session and UI log stores.
/// </summary>
public abstract class P001Site : IDisposable
{
    public const string Db = "Server=127.0.0.1;Port=3306;Database=backend;Uid=backend;Pwd=backend;";
    public const string ProjectId = "7c2e9a41-3b5d-4f60-8a1c-2d3e4f5a6b7c";

    private readonly Process _site;
    private readonly string _log = Path.GetTempFileName();
    public HttpClient Client { get; }
    public readonly string Root;

    protected P001Site(params string[] settings)
    {
        Root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(Root, "Backend.slnx"))) Root = Path.GetDirectoryName(Root);
        var port = Tests.P009.P009Server.FreePort();
        var start = new ProcessStartInfo("mono", string.Join(" ", new[]
        {
            Path.Combine(Root, "Torlador.Melbetro.Web/Site/bin/Torlador.Melbetro.Web.Site.exe"), $"--Url=http://127.0.0.1:{port}/"
        }.Concat(settings))) { RedirectStandardOutput = true, RedirectStandardError = true };
        _site = Process.Start(start);
        _site.OutputDataReceived += (s, e) => { lock (_log) File.AppendAllText(_log, e.Data + "\n"); };
        _site.ErrorDataReceived += (s, e) => { lock (_log) File.AppendAllText(_log, e.Data + "\n"); };
        _site.BeginOutputReadLine();
        _site.BeginErrorReadLine();
        Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/"), Timeout = TimeSpan.FromSeconds(60) };
        for (var i = 0; i < 300; i++)
        {
            try
            {
                if (Get("Developer/Index").GetProperty("success").GetBoolean()) return;
            }
            catch (Exception) { }
            Thread.Sleep(500);
        }
        Dispose();
        throw new Exception("the site did not start: " + File.ReadAllText(_log));
    }

    public string Text(string url, string referer = null, string forwardedFor = null, HttpContent post = null)
    {
        var request = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = post };
        if (referer != null) request.Headers.Referrer = new Uri(referer);
        if (forwardedFor != null) request.Headers.Add("X-Forwarded-For", forwardedFor);
        return Client.Send(request).Content.ReadAsStringAsync().Result;
    }

    public JsonElement Get(string url, string referer = null, string forwardedFor = null, HttpContent post = null)
    {
        var text = Text(url, referer, forwardedFor, post);
        // an error found after the answer is written follows it as a second object
        return JsonDocument.Parse(text.Substring(0, EndOfFirst(text))).RootElement;
    }

    private static int EndOfFirst(string json)
    {
        var reader = new Utf8JsonReader(System.Text.Encoding.UTF8.GetBytes(json), new JsonReaderOptions { AllowMultipleValues = true });
        reader.Read();
        reader.Skip();
        return (int)reader.BytesConsumed;
    }

    /// <summary>
    /// A signed-in session of the site (its own sign-in: User/Login), as pages of this host call it.
    /// </summary>
    public string Login(string name) =>
        Get($"User/Login?name={name}&appId=p001&appToken=p001", "http://127.0.0.1/").GetProperty("data").GetString();

    public static T Scalar<T>(string sql, params (string, object)[] values)
    {
        using var connection = new MySqlConnection(Db);
        connection.Open();
        var command = new MySqlCommand(sql, connection);
        foreach (var (name, value) in values) command.Parameters.AddWithValue(name, value);
        var result = command.ExecuteScalar();
        return result == null || result is DBNull ? default : (T)Convert.ChangeType(result, typeof(T));
    }

    public static void WaitFor(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(200);
        Assert.True(condition());
    }

    public void Dispose()
    {
        if (!_site.HasExited) _site.Kill(true);
    }
}

/// <summary>
/// The site as Web.config has it: sessions in the HttpRuntime cache, UI logs in the DB.
/// </summary>
public sealed class P001RuntimeSite : P001Site
{
    public P001RuntimeSite() : base() { }
}

/// <summary>
/// The site with sessions in the DB memory table and UI logs on Redis.
/// </summary>
public sealed class P001DbSite : P001Site
{
    public P001DbSite() : base("--Session:Store=Db", "--UILog:Store=Redis") { }
}

// the two sites start one after the other: both make the permission tables when missing
[Collection("P001 sites")]
public class WebSiteTests : IClassFixture<P001RuntimeSite>
{
    private readonly P001RuntimeSite _site;

    public WebSiteTests(P001RuntimeSite site) => _site = site;

    [Fact]
    public void TheDeveloperHandlerProbeAnswersTheRequestsParameters()
    {
        var result = _site.Get("Developer/Index?probe=p001");
        Assert.Equal("p001", result.GetProperty("data").GetProperty("probe").GetString());
    }

    // a model of another assembly (the Wechat plug-in's) is found by its plain full name
    [Fact]
    public void TheDeveloperHandlerFindsAModelOfAnotherAssembly()
    {
        var result = _site.Get("Developer/GetMyType?modelType=Torlador.Ladder.Wechat.Models.VxConfig");
        Assert.True(result.GetProperty("success").GetBoolean());
        Assert.Equal("Torlador.Ladder.Wechat.Models.VxConfig", result.GetProperty("msg").GetString());
    }

    [Fact]
    public void ASignedInSessionIsKeptInTheRuntimeCacheAndEndsOnSignOut()
    {
        var token = _site.Login("alice");
        var sessions = _site.Get($"Developer/GetSessionList?___key={token}");
        Assert.True(sessions.GetProperty("success").GetBoolean());
        Assert.Contains(sessions.GetProperty("data").GetProperty("rows").EnumerateArray(), s => s.GetProperty("UserId").GetString() == "alice");

        _site.Get($"User/Logout?___key={token}&appId=p001&appToken=p001", "http://127.0.0.1/");
        Assert.False(_site.Get($"Developer/GetSessionList?___key={token}").GetProperty("success").GetBoolean());
    }

    [Fact]
    public void TheFormsFilterLetsOnlyATicketThrough()
    {
        var cookies = new CookieContainer();
        using var client = new HttpClient(new HttpClientHandler { CookieContainer = cookies }) { BaseAddress = _site.Client.BaseAddress };
        var login = new HttpRequestMessage(HttpMethod.Get, "User/Login?name=carol&appId=p001&appToken=p001");
        login.Headers.Referrer = new Uri("http://127.0.0.1/");
        client.Send(login);
        Assert.Contains("\"carol\"", client.GetStringAsync("Member/Me").Result);

        // refused: forms authentication sends the browser to the site's login page
        using var anonymous = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = _site.Client.BaseAddress };
        var refused = anonymous.GetAsync("Member/Me").Result;
        Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
        Assert.StartsWith("/User/Login", refused.Headers.Location.OriginalString);
    }

    [Fact]
    public void TheCrossDomainCheckTurnsAwayAnotherSitesPage()
    {
        var result = _site.Get("User/Login?name=mallory&appId=p001&appToken=p001", "http://other.example/page");
        Assert.False(result.GetProperty("success").GetBoolean());
        Assert.Contains("W1007", result.GetProperty("msg").GetString());
    }

    [Fact]
    public void TheBindIPCheckTurnsAwayAnotherMachine()
    {
        var result = _site.Get("User/Login?name=mallory&appId=p001&appToken=p001", "http://127.0.0.1/", forwardedFor: "203.0.113.9");
        Assert.False(result.GetProperty("success").GetBoolean());
        Assert.Contains("W1006", result.GetProperty("msg").GetString());
    }

    [Fact]
    public void AUILogIsSavedToTheDbAndListed()
    {
        var token = _site.Login("dave");
        var message = "p001 ui log " + Guid.NewGuid();
        var post = new FormUrlEncodedContent(new[]
        {
            KeyValuePair.Create("projectId", P001Site.ProjectId), KeyValuePair.Create("logTime", "1797196896"),
            KeyValuePair.Create("user", "dave"), KeyValuePair.Create("___key", token),
            KeyValuePair.Create("logData", JsonSerializer.Serialize(new[] { new { message, url = "http://127.0.0.1/page", from = "p001 page" } }))
        });
        Assert.True(_site.Get("Log/Info", post: post).GetProperty("success").GetBoolean());
        P001Site.WaitFor(() => P001Site.Scalar<long>("select count(*) from web_log_page where message = @m", ("@m", message)) == 1);
        // the column `from` of the UI log base model (004), a reserved word on MySQL
        Assert.Equal("p001 page", P001Site.Scalar<string>("select `from` from web_log_page where message = @m", ("@m", message)));

        var where = JsonSerializer.Serialize(new[] { new { name = "message", op = "Equal", value = message } });
        foreach (var action in new[] { "GetUILogList", "GetSysLogList" })
        {
            var list = _site.Get($"Log/{action}?___key={token}&modelType=Torlador.Melbetro.Web.Log.PageLog&where={Uri.EscapeDataString(where)}");
            Assert.Equal(1, list.GetProperty("data").GetProperty("total").GetInt32());
        }
    }

    [Fact]
    public void AnAggregateUILogIsSavedAtTheLevelItNames()
    {
        var message = "p001 aggregate log " + Guid.NewGuid();
        var post = new FormUrlEncodedContent(new[]
        {
            KeyValuePair.Create("___api", "Info"), KeyValuePair.Create("type", "Info"),
            KeyValuePair.Create("projectId", P001Site.ProjectId), KeyValuePair.Create("logTime", "1797196896"),
            KeyValuePair.Create("___key", _site.Login("dave")), KeyValuePair.Create("logData", JsonSerializer.Serialize(new[] { new { message } }))
        });
        Assert.True(_site.Get("Log/Log", post: post).GetProperty("success").GetBoolean());
        P001Site.WaitFor(() => P001Site.Scalar<long>("select count(*) from web_log_page where message = @m", ("@m", message)) == 1);
        Assert.Equal("Info", P001Site.Scalar<string>("select log_level from web_log_page where message = @m", ("@m", message)));
    }

    [Fact]
    public void APerformanceEntryIsSavedToItsTable()
    {
        var name = "http://127.0.0.1/p001-" + Guid.NewGuid() + ".js";
        var post = new FormUrlEncodedContent(new[]
        {
            KeyValuePair.Create("projectId", P001Site.ProjectId), KeyValuePair.Create("logTime", "1797196896"),
            KeyValuePair.Create("user", "dave"), KeyValuePair.Create("___key", _site.Login("dave")),
            KeyValuePair.Create("logData", JsonSerializer.Serialize(new[] { new { name, entryType = "resource", initiatorType = "script", duration = 12 } }))
        });
        Assert.True(_site.Get("Log/PageEntry", post: post).GetProperty("success").GetBoolean());
        P001Site.WaitFor(() => P001Site.Scalar<long>("select count(*) from web_log_p_entry where name = @n", ("@n", name)) == 1);
        // the level is the model's own, whatever the page sends
        Assert.Equal("PerformanceEntry", P001Site.Scalar<string>("select log_level from web_log_p_entry where name = @n", ("@n", name)));
        Assert.Equal(12, P001Site.Scalar<long>("select duration from web_log_p_entry where name = @n", ("@n", name)));
    }

    [Fact]
    public void APageEventIsSavedWithItsData()
    {
        var name = "p001" + Guid.NewGuid().ToString("N").Substring(0, 12);
        var post = new FormUrlEncodedContent(new[]
        {
            KeyValuePair.Create("projectId", P001Site.ProjectId), KeyValuePair.Create("logTime", "1797196896"),
            KeyValuePair.Create("user", "dave"), KeyValuePair.Create("___key", _site.Login("dave")),
            KeyValuePair.Create("logData", JsonSerializer.Serialize(new[] { new { elementName = name, data = "clicked" } }))
        });
        Assert.True(_site.Get("Log/PageEvent", post: post).GetProperty("success").GetBoolean());
        P001Site.WaitFor(() => P001Site.Scalar<long>("select count(*) from web_log_p_event where element_name = @n", ("@n", name)) == 1);
        Assert.Equal("clicked", P001Site.Scalar<string>("select data from web_log_p_event where element_name = @n", ("@n", name)));
    }

    [Fact]
    public void AnApiMarkedForLoggingIsLoggedToTheApiLogTable()
    {
        var probe = Guid.NewGuid().ToString("N");
        Assert.True(_site.Get($"Developer/GetDes?probe={probe}").GetProperty("success").GetBoolean());
        P001Site.WaitFor(() => P001Site.Scalar<long>("select count(*) from web_log_api where req_data like @p", ("@p", $"%{probe}%")) == 1);
        Assert.Equal("获取描述信息", P001Site.Scalar<string>("select message from web_log_api where req_data like @p", ("@p", $"%{probe}%")));
    }

    // an .asmx API log is committed on the request's thread: a later request's commit writes only its own log
    [Fact]
    public void AnAsmxApiLogIsCommittedOnce()
    {
        var probe = Guid.NewGuid().ToString("N");
        for (var i = 0; i < 4; i++) _site.Get($"Base.asmx/GetDes?probe={probe}");
        P001Site.WaitFor(() => P001Site.Scalar<long>("select count(*) from web_log_api where req_data like @p", ("@p", $"%{probe}%")) == 4);
        P001Site.Scalar<long>("delete from web_log_api where req_data like @p", ("@p", $"%{probe}%"));
        for (var i = 0; i < 4; i++) _site.Get("Base.asmx/GetDes?probe=p001");
        Assert.Equal(0, P001Site.Scalar<long>("select count(*) from web_log_api where req_data like @p", ("@p", $"%{probe}%")));
    }

    [Fact]
    public void TheUIServiceServesTheSourceHostsFilesAndMinifiesScripts()
    {
        Assert.Equal("(function(){function t(t){n.textContent=t}var n=document.getElementById(\"app\");t(\"Hello from the UI source host\")})();",
            _site.Text("UI/js/app.js"));
        Assert.Contains("UI sample page", _site.Text("UI/index.html"));
        // the root answers the default page
        Assert.Contains("UI sample page", _site.Text("UI/"));
        Assert.Contains("UI sample page", _site.Text("UI"));
    }

    [Fact]
    public void TheAsmxServicesAnswer()
    {
        var apis = _site.Get("Base.asmx/GetDes");
        Assert.Contains(apis.GetProperty("data").EnumerateArray(), a => a.GetProperty("Name").GetString() == "GetDes");
        Assert.Contains("p001系统已启动", _site.Text("Dev.asmx/Startup?name=p001"));
        Assert.True(_site.Get("Biz.asmx/GetDes").GetProperty("success").GetBoolean());
        Assert.Contains(_site.Get("BaseV2.asmx/GetDes").GetProperty("data").EnumerateArray(), a => a.GetProperty("Type").GetString() == "Torlador.Melbetro.Web.BaseWebServiceV2");
        // the V2 entry routes by api to the service's own interface
        var routed = _site.Get("BizV2.asmx/Cgi_Bin?token=p001&api=GetDes");
        Assert.Contains(routed.GetProperty("data").EnumerateArray(), a => a.GetProperty("Name").GetString() == "Cgi_Bin");
        var message = "p001 asmx log " + Guid.NewGuid();
        var post = new FormUrlEncodedContent(new[]
        {
            KeyValuePair.Create("projectId", P001Site.ProjectId), KeyValuePair.Create("logTime", "1797196896"), KeyValuePair.Create("user", "asmx"),
            KeyValuePair.Create("logData", JsonSerializer.Serialize(new[] { new { message } }))
        });
        Assert.True(_site.Get("Log.asmx/Info", post: post).GetProperty("success").GetBoolean());
        P001Site.WaitFor(() => P001Site.Scalar<long>("select count(*) from web_log_page where message = @m", ("@m", message)) == 1);
    }
}

[Collection("P001 sites")]
public class WebSiteDbTests : IClassFixture<P001DbSite>
{
    private readonly P001DbSite _site;

    public WebSiteDbTests(P001DbSite site) => _site = site;

    [Fact]
    public void ASessionIsKeptInTheDbMemoryTable()
    {
        var token = _site.Login("erin");
        Assert.Equal("erin", P001Site.Scalar<string>("select user_id from web_memory_session where `key` = @k", ("@k", token)));
        // the session data (serialised) is kept with it
        Assert.False(string.IsNullOrEmpty(P001Site.Scalar<string>("select data from web_memory_session where `key` = @k", ("@k", token))));
        Assert.True(_site.Get($"Developer/GetSessionList?___key={token}").GetProperty("success").GetBoolean());
    }

    [Fact]
    public void AUILogGoesToARedisList()
    {
        var token = _site.Login("frank");
        var message = "p001 redis log " + Guid.NewGuid();
        var post = new FormUrlEncodedContent(new[]
        {
            KeyValuePair.Create("projectId", P001Site.ProjectId), KeyValuePair.Create("logTime", "1797196896"),
            KeyValuePair.Create("user", "frank"), KeyValuePair.Create("___key", token),
            KeyValuePair.Create("logData", JsonSerializer.Serialize(new[] { new { message } }))
        });
        Assert.True(_site.Get("Log/Info", post: post).GetProperty("success").GetBoolean());
        using var redis = StackExchange.Redis.ConnectionMultiplexer.Connect("127.0.0.1:6379");
        var list = "TORLADOR_UILOG_" + P001Site.ProjectId.Replace("-", "_");
        P001Site.WaitFor(() => redis.GetDatabase().ListRange(list, 0, 50).Any(v => v.ToString().Contains(message)));
    }
}
