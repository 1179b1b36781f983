using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Tests.P013;
using Tests.P017;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Session;
using Xunit;

namespace Tests.P009;

public class P009SessionData : ISessionData
{
    public long Id { get; set; }
    public string Key { get; set; }
    public string Nickname { get; set; }
    public string LastIp { get; set; }
    public long LastTime { get; set; }
    public void GetObjectData(SerializationInfo info, StreamingContext context) => info.AddValue(nameof(Nickname), Nickname);
}

/// <summary>
/// A controller of the tests' own plug-in, served by the start program like any plug-in's.
/// </summary>
[ControllerRoute("P009测试")]
public class P009TestController : Controller
{
    private static int _counter;

    [ArgumentRule("count", "数量", 1d, 10d)]
    [HttpGetService("数量(1-10)")]
    public object Count(int count) => count;

    [HttpGetService("登录", ApiLogStatus.Disable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck)]
    public object Login(string name) => HttpContext.SignIn(name, new P009SessionData { Key = name, Nickname = name });

    [HttpGetService("会话用户", ApiLogStatus.Disable, TokenCheckType.AlwaysCheck, AuthorizationCheckType.NotCheck)]
    public object Me() => GetSessionData<P009SessionData>()?.Nickname;

    [ResponeCache(5)]
    [HttpGetService("计数", ApiLogStatus.Disable)]
    public object Counter() => new SuccessResult(Interlocked.Increment(ref _counter));

    [ResponeCache("P009_CACHE", 5)]
    [HttpGetService("计数(P009_CACHE)", ApiLogStatus.Disable)]
    public object ChannelCounter() => new SuccessResult(Interlocked.Increment(ref _counter));
}

/// <summary>
/// The start program (Server) with the tests' plug-in, on a free port of 127.0.0.1. It registers
/// the same project as P013App (one registry a process), so it runs in that collection.
/// </summary>
public sealed class P009Server
{
    // one server for the test process (the application is process-wide): every test class taking this fixture shares it
    private static HttpClient _client;

    public HttpClient Client => _client;

    /// <summary>
    /// The port of the program's message pipe server (Message:PipePort).
    /// </summary>
    public static int MessagePipePort { get; private set; }

    public P009Server()
    {
        lock (typeof(P009Server))
        {
        if (_client != null) return;
        var port = FreePort();
        MessagePipePort = FreePort();
        var app = Server.Program.Create(new[]
        {
            $"--Urls=http://127.0.0.1:{port}",
            $"--Torlador:ProjectId={P013App.ProjectId}",
            $"--Torlador:ProjectKey={P013App.ProjectKey}",
            $"--Torlador:RegistData=http://127.0.0.1:{FreePort()}/project/regist",
            $"--Message:PipePort={MessagePipePort}",
            // the program's message client host (023) on its own message server
            $"--MessageClient:ServerEndpoint=http://127.0.0.1:{port}/message/{{channel}}",
            $"--MessageClient:ClientCallbackUrl=http://127.0.0.1:{port}/notifymessage/{{channel}}"
        });
        // the plug-in only hands its assembly to MVC; its type walk skips the tests' namespaces
        app.LoadPlugins(new ApiMetaPlugin(typeof(P009TestController).Assembly, "P009") { IgnoreNamespaces = new[] { "Tests" } });
        new Thread(() => app.Run<Server.Startup>()) { IsBackground = true }.Start();

        _client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };
        Exception last = null;
        for (var i = 0; i < 100; i++)
        {
            try
            {
                if (Get("P009Test/Index").GetProperty("success").GetBoolean()) return;
            }
            catch (Exception e) { last = e; }
            Thread.Sleep(200);
        }
        throw new Exception("the server did not start", last);
        }
    }

    public JsonElement Get(string url, string token = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, url);
        request.Headers.Add("X-Requested-With", "XMLHttpRequest");
        if (token != null) request.Headers.Add("token", token);
        var response = Client.Send(request);
        var text = response.Content.ReadAsStringAsync().Result;
        if (text == "") throw new Exception($"{url}: {(int)response.StatusCode} with no body");
        return JsonDocument.Parse(text).RootElement;
    }

    internal static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

[Collection(P013App.Name)]
public class WebApiTests : IClassFixture<P009Server>
{
    private readonly P009Server _server;

    public WebApiTests(P009Server server)
    {
        _server = server;
    }

    [Fact]
    public void TheServerAnswersWithTheResultEnvelope()
    {
        var result = _server.Get("P009Test/Index");
        Assert.True(result.GetProperty("success").GetBoolean());
        Assert.True(DateTime.TryParse(result.GetProperty("data").GetString().Substring(0, 19), out _));
    }

    [Fact]
    public void AnArgumentOutOfItsRuleGetsW3099AndTheActionDoesNotRun()
    {
        Assert.Equal(5, _server.Get("P009Test/Count?count=5").GetProperty("data").GetInt32());

        var result = _server.Get("P009Test/Count?count=50");
        Assert.False(result.GetProperty("success").GetBoolean());
        Assert.Equal("W3099", result.GetProperty("code").GetString());
        Assert.Contains("10", result.GetProperty("msg").GetString());
    }

    [Fact]
    public void SuspendRunsBeforeTheSessionCheck()
    {
        WebApplication.SetApplicationBusying("维护中");
        try
        {
            Assert.Equal("SystemBusying", _server.Get("P009Test/Me").GetProperty("code").GetString());
        }
        finally
        {
            WebApplication.EndApplicationBusying("");
        }
        Assert.Equal("W2112", _server.Get("P009Test/Me").GetProperty("code").GetString());
    }

    [Fact]
    public void ASessionMadeByOneRequestServesTheNext()
    {
        var token = _server.Get("P009Test/Login?name=alice").GetProperty("data").GetString();

        Assert.Equal("alice", _server.Get("P009Test/Me", token).GetProperty("data").GetString());
        Assert.Equal("W2110", _server.Get("P009Test/Me", "no-such-session").GetProperty("code").GetString());
    }

    [Fact]
    public async Task AnAjaxMessageReplyIsJson()
    {
        var context = new DefaultHttpContext();
        context.Request.Headers["X-Requested-With"] = "XMLHttpRequest";
        context.Response.Body = new System.IO.MemoryStream();

        await context.ResponseMsgAsync("it's \"done\"", "data", "home.html");

        var reply = JsonDocument.Parse(((System.IO.MemoryStream)context.Response.Body).ToArray()).RootElement;
        Assert.Equal("it's \"done\"", reply.GetProperty("msg").GetString());
        Assert.Equal("home.html", reply.GetProperty("returnUrl").GetString());
    }

    [Fact]
    public void ARepeatedGetIsAnsweredFromTheRequestCache()
    {
        var first = _server.Get("P009Test/Counter").GetProperty("data").GetInt32();

        Assert.Equal(first, _server.Get("P009Test/Counter").GetProperty("data").GetInt32());
        Assert.Equal(first + 1, _server.Get("P009Test/Counter?other=1").GetProperty("data").GetInt32());
    }

    [Fact]
    public void AResponseCachedInANamedChannelIsKeptAndReadThere()
    {
        var hub = ServicesContainer.GetService<ICacheChannelHubService>();
        if (hub.GetCacheChannel("P009_CACHE") == null) hub.AddCacheChannel("P009_CACHE", new MemoryCacheProvider<CacheObject>(), "P009");

        var first = _server.Get("P009Test/ChannelCounter").GetProperty("data").GetInt32();

        Assert.Equal(first, _server.Get("P009Test/ChannelCounter").GetProperty("data").GetInt32());
        Assert.NotEmpty(hub.GetCacheChannel("P009_CACHE").CacheProvider.GetList("P009_CACHE"));
    }
}

/// <summary>
/// The program's WebSocket message server (009 WebSockesMessageServerManageMiddleware) with the client channel of P017Bus.
/// </summary>
[Collection(P013App.Name)]
public class WebSocketMiddlewareTests : IClassFixture<P017Bus>
{
    [Fact]
    public async Task AMessageLongerThanOneReceiveReachesItsSubscriber()
    {
        var text = new string('w', 6000);
        await MessageTests.PublishOn("p017_ws", new P017Note { Text = text });

        await P017Received.Wait(text);
    }
}
