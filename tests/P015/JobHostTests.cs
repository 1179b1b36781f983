using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using Tests.P009;
using Tests.P013;
using Tests.P023;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Job.Contents;
using Torlador.Melbetro.Job.Messages;
using Torlador.Melbetro.Message;
using Xunit;
// 017 (Message) has a HostedApp too
using HostedApp = Torlador.Melbetro.Job.HostedApp;

namespace Tests.P015;

/// <summary>
/// A local job: the worker's schedule and content, the GC provider.
/// </summary>
[JobWorker("p015 gc", 2L)]
public class P015GcWorker : JobWorker<Torlador.Melbetro.Job.Providers.GCTimerProvider, GCJob>
{
    public override Task<GCJob> GetJobContentAsync(IOwner owner, ITimerJob job, long time = 0) => Task.FromResult(new GCJob());
    public override IMonitorInfo GetMonitorInfo() => null;
}

/// <summary>
/// The job host of the started program (015's HostedApp, started by 023's JobHostHostedService with the program's
/// providers) and the SAAS platform stand-in's job server, reached through the job SDK client.
/// </summary>
[Collection(P013App.Name)]
public class JobHostTests : IClassFixture<P009Server>
{
    private readonly P009Server _server;

    public JobHostTests(P009Server server)
    {
        _server = server;
    }

    private static string HostKey => HostedApp.Instance.HostKey;

    internal static async Task Until(Func<bool> condition, int seconds = 30)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (!condition() && DateTime.Now < until)
        {
            await Task.Delay(100);
        }
        Assert.True(condition());
    }

    /// <summary>
    /// A job of the platform's operators for this host, with its content.
    /// </summary>
    private static string AddJob(string name, IJobContent content, long interval, long endTime = 0, string runHostId = null)
    {
        var key = name + "-" + Guid.NewGuid().ToString("N");
        SaasPlatform.AddJob(new Torlador.SDK.Job.TimerJob
        {
            Key = key, Title = name, RunHostId = runHostId ?? HostKey, JobFrom = JobFromType.Remote, ManualEnabled = true,
            ContentType = content.GetType().FullName, Content = JsonSerializer.Serialize(content, content.GetType()),
            Type = ScheduleType.Interval, IsInterval = true, Interval = interval,
            EndTime = endTime
        });
        return key;
    }

    private static Task<JsonElement> Notice(string key, JobClientNoticeType type) =>
        SaasPlatform.WaitAsync("notices", n => n.Get("key") == key && n.Get("message") == type.ToString());

    private static async Task StartedAsync()
    {
        await Until(() => HostedApp.Instance.IsRegister);
    }

    [Fact]
    public async Task TheProgramRegistersItsHostWithTheJobServerAndTakesItsIntervals()
    {
        await StartedAsync();

        await SaasPlatform.WaitAsync("hosts", h => h.Get("hostKey") == HostKey);
        Assert.Equal(600, ServicesContainer.GetService<ITimerHostService>().IntervalForLoadJob);
    }

    [Fact]
    public async Task ARemoteCodeJobRunsOnItsScheduleAndClosesAtItsEndAndItsLogsReachTheJobServer()
    {
        await StartedAsync();
        var key = AddJob("p015-code", new CodeExecuteJob { Language = CodeLanguage.CSharp, Code = "DateTime.Now.Second * 0 + 6 * 7" }, 1, DateTime.Now.ToLongTimeStamp() + 2500);

        // the host's next load of its jobs, which its caller can await
        await ServicesContainer.GetService<ITimerHostService>().LoadRemoteJobs();

        Assert.EndsWith("42", (await Notice(key, JobClientNoticeType.RunSuccess)).Get("text"));
        await Notice(key, JobClientNoticeType.Closed);
        // its last run ended Running: the host unloads it all the same
        await Notice(key, JobClientNoticeType.Unloaded);
        await SaasPlatform.WaitAsync("logs", l => l.Get("key") == key && l.Get("type") == "timer");
    }

    [Fact]
    public async Task TheJobServersNoticesRunACodeJobAndAnHttpRequestJobAndTheirLogsReachIt()
    {
        await StartedAsync();
        using var listener = Listen(out var url);
        var code = AddJob("p015-notice", new CodeExecuteJob { Language = CodeLanguage.CSharp, Code = "6 * 7" }, 3600);
        var http = AddJob("p015-http", new HttpRequestJob { Url = url, Method = "POST", FormData = "a=1" }, 3600);
        // the program's message client host takes the job action messages (015 JobActionMessageHandler)
        await Until(() => ServerApp.Instance.GetAllSubscribers().Any(s => s.MessageTypeFullName == typeof(JobActionMessage).FullName));

        // the platform publishes its notices through the program's message server
        var messageServer = new Uri(_server.Client.BaseAddress, "message").ToString();
        // a job the platform doesn't hold: noticed, and the program goes on
        var unknown = "p015-unknown-" + Guid.NewGuid().ToString("N");
        SaasPlatform.SendJobAction(unknown, nameof(JobActionType.Execution), messageServer);
        await Notice(unknown, JobClientNoticeType.Other);
        SaasPlatform.SendJobAction(code, nameof(JobActionType.Execution), messageServer);
        SaasPlatform.SendJobAction(http, nameof(JobActionType.Execution), messageServer);

        Assert.EndsWith("42", (await Notice(code, JobClientNoticeType.RunSuccess)).Get("text"));
        var context = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal("a=1", new StreamReader(context.Request.InputStream).ReadToEnd());
        Answer(listener, context);
        await Notice(http, JobClientNoticeType.RunSuccess);
        await SaasPlatform.WaitAsync("logs", l => l.Get("key") == http && l.Get("type") == "timer");
    }

    [Fact]
    public async Task AJobWorkerIsRegisteredWithTheJobServerAndRunsOnItsSchedule()
    {
        await StartedAsync();

        HostedApp.Instance.AddJobWorker<P015GcWorker>();

        var key = ServicesContainer.GetService<ITimerHostService>().GetJobWorkerList().OfType<P015GcWorker>().Single().Job.JobKey;
        await SaasPlatform.WaitAsync("jobs", job => job.Get("key") == key);
        await Notice(key, JobClientNoticeType.RunSuccess);
    }

    [Fact]
    public async Task JobsOfAnotherHostAreNotLoadedAndABadUrlFails()
    {
        await StartedAsync();
        var actions = ServicesContainer.GetService<ITimerJobActionService>();
        var other = AddJob("p015-other", new CodeExecuteJob { Language = CodeLanguage.CSharp, Code = "1" }, 1, runHostId: "another-host");
        var badUrl = AddJob("p015-badurl", new HttpRequestJob { Url = "ftp://127.0.0.1/x" }, 3600);

        actions.PutJobToQueue(other, JobActionType.Load, "按计划加载");
        actions.PutJobToQueue(badUrl, JobActionType.Execution, "立即执行");

        await Notice(other, JobClientNoticeType.Other);
        Assert.DoesNotContain(SaasPlatform.List("notices"), n => n.Get("key") == other && n.Get("message") == nameof(JobClientNoticeType.Load));
        Assert.Contains("不是有效的Uri地址", (await Notice(badUrl, JobClientNoticeType.RunFailure)).Get("text"));
    }

    /// <summary>
    /// An HTTP endpoint on 127.0.0.1 for the request job; requests after the first are answered in the background.
    /// </summary>
    private static HttpListener Listen(out string url)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = $"http://127.0.0.1:{port}/ping/";
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        return listener;
    }

    private static void Answer(HttpListener listener, HttpListenerContext context)
    {
        context.Response.Close(System.Text.Encoding.UTF8.GetBytes("pong"), false);
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                try { (await listener.GetContextAsync()).Response.Close(System.Text.Encoding.UTF8.GetBytes("pong"), false); }
                catch { return; }
            }
        });
    }
}
