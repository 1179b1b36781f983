using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Tests.P013;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Job.Contents;
using Torlador.Melbetro.Job.Handlers;
using Torlador.Melbetro.Job.Messages;
using Torlador.Melbetro.Job.Providers;
using Torlador.Melbetro.Message;
using Xunit;
// 017 (Message) has a HostedApp too
using HostedApp = Torlador.Melbetro.Job.HostedApp;

namespace Tests.P015;

/// <summary>
/// A local job: the worker's schedule and content, the GC provider.
/// </summary>
[JobWorker("p015 gc", 2L)]
public class P015GcWorker : JobWorker<GCTimerProvider, GCJob>
{
    public override Task<GCJob> GetJobContentAsync(IOwner owner, ITimerJob job, long time = 0) => Task.FromResult(new GCJob());
    public override IMonitorInfo GetMonitorInfo() => null;
}

[Collection(P013App.Name)]
public class JobHostTests
{
    private readonly P013App _app;

    public JobHostTests(P013App app)
    {
        _app = app;
    }

    private static async Task Until(Func<bool> condition, int seconds = 30)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (!condition() && DateTime.Now < until)
        {
            await Task.Delay(100);
        }
        Assert.True(condition());
    }

    [Fact]
    public async Task StartRegistersTheHostAndPullsTheRemoteJobs()
    {
        var server = await P015JobServer.StartAsync();

        await Until(() => HostedApp.Instance.IsRegister && server.RemoteJobsAsked > 0);
        var host = ServicesContainer.GetService<ITimerHostService>();
        Assert.Equal(120, host.IntervalForHearting);
        Assert.Equal(600, host.IntervalForLoadJob);
    }

    [Fact]
    public async Task RemoteCodeJobRunsOnItsScheduleAndClosesAtItsEnd()
    {
        var server = await P015JobServer.StartAsync();
        server.AddJob("p015-code", new CodeExecuteJob { Language = CodeLanguage.CSharp, Code = "6 * 7" }, 1, DateTime.Now.ToLongTimeStamp() + 2500);

        ServicesContainer.GetService<ITimerHostService>().LoadRemoteJobs();

        var done = await server.WaitNoticeAsync("p015-code", JobClientNoticeType.RunSuccess);
        Assert.EndsWith("42", done.Text);
        await server.WaitNoticeAsync("p015-code", JobClientNoticeType.Closed);
    }

    [Fact]
    public async Task ExecuteMessageRunsTheHttpRequestJob()
    {
        var server = await P015JobServer.StartAsync();
        using var listener = Listen(out var url);
        server.AddJob("p015-http", new HttpRequestJob { Url = url, Method = "POST", FormData = "a=1" }, 3600);

        var message = new JobActionMessage { JobKey = "p015-http", Action = JobActionType.Execution, Text = "立即执行" };
        var result = await new JobActionMessageHandler().HandleMessageAsync(null, new MessageEntity(message, MessageFromHostType.Server), null);

        Assert.True(result.Success, result.Message);
        var context = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal("a=1", new StreamReader(context.Request.InputStream).ReadToEnd());
        Answer(listener, context);
        await server.WaitNoticeAsync("p015-http", JobClientNoticeType.RunSuccess);
    }

    [Fact]
    public async Task JobWorkerIsRegisteredAndRunsOnItsSchedule()
    {
        var server = await P015JobServer.StartAsync();

        HostedApp.Instance.AddJobWorker<P015GcWorker>();

        var key = ServicesContainer.GetService<ITimerHostService>().GetJobWorkerList().OfType<P015GcWorker>().Single().Job.JobKey;
        Assert.Contains(server.Registered, job => job.JobKey == key);
        await server.WaitNoticeAsync(key, JobClientNoticeType.RunSuccess);
    }

    [Fact]
    public async Task JobsOfAnotherHostAreNotLoadedAndABadUrlFails()
    {
        var server = await P015JobServer.StartAsync();
        var actions = ServicesContainer.GetService<ITimerJobActionService>();
        server.AddJob("p015-other", new CodeExecuteJob { Language = CodeLanguage.CSharp, Code = "1" }, 1, runHostId: "another-host");
        server.AddJob("p015-badurl", new HttpRequestJob { Url = "ftp://127.0.0.1/x" }, 3600);

        actions.PutJobToQueue("p015-other", JobActionType.Load, "按计划加载");
        actions.PutJobToQueue("p015-badurl", JobActionType.Execution, "立即执行");

        await server.WaitNoticeAsync("p015-other", JobClientNoticeType.Other);
        Assert.DoesNotContain(server.Notices, n => n.Key == "p015-other" && n.Type == JobClientNoticeType.Load);
        var failed = await server.WaitNoticeAsync("p015-badurl", JobClientNoticeType.RunFailure);
        Assert.Contains("不是有效的Uri地址", failed.Text);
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
