using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.Job.Entities;
using Torlador.Melbetro.Job.Providers;
using Torlador.Melbetro.Log;

namespace Tests.P015;

/// <summary>
/// The job server side of the tests: the job host adapter HostedApp talks to (in the program, 023's adapter over the
/// job server's SDK, which is not here). Keeps the jobs, hands out their content and records the notices.
/// </summary>
public sealed class P015JobServer : BaseService, IJobHostAdapterService
{
    private static Task<P015JobServer> _started;
    private static readonly object _lock = new();

    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;
    public string HostKey { get; }
    public ConcurrentDictionary<string, TimerJob> Jobs { get; } = new();
    public ConcurrentQueue<ITimerJob> Registered { get; } = new();
    public ConcurrentQueue<(string Key, JobClientNoticeType Type, string Text)> Notices { get; } = new();
    public int Registrations;
    public int RemoteJobsAsked;

    private P015JobServer(string hostKey) : base(false)
    {
        HostKey = hostKey;
    }

    /// <summary>
    /// Starts HostedApp once for the test process (it is a process-wide singleton) with this server and the
    /// remote job providers.
    /// </summary>
    public static Task<P015JobServer> StartAsync()
    {
        lock (_lock)
        {
            return _started ??= Task.Run(async () =>
            {
                var server = new P015JobServer(HostedApp.Instance.HostKey);
                await HostedApp.Instance.StartAsync(server, CancellationToken.None);
                HostedApp.Instance.AddJobProvider<CodeExecuteTimerProvider>();
                HostedApp.Instance.AddJobProvider<HttpRequestTimerProvider>();
                return server;
            });
        }
    }

    public TimerJob AddJob(string key, IJobContent content, long interval, long endTime = 0, string runHostId = null)
    {
        var job = new TimerJob
        {
            Key = key, Title = key, RunHostId = runHostId ?? HostKey, JobFrom = JobFromType.Remote, ManualEnabled = true,
            ContentType = content.GetType().FullName, Content = JsonSerializer.Serialize(content, content.GetType()),
            Type = ScheduleType.Interval, IsInterval = true, Interval = interval, EndTime = endTime
        };
        Jobs[key] = job;
        return job;
    }

    public async Task<(string Key, JobClientNoticeType Type, string Text)> WaitNoticeAsync(string key, JobClientNoticeType type, int seconds = 30)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until)
        {
            var notice = Notices.FirstOrDefault(n => n.Key == key && n.Type == type);
            if (notice.Key != null)
            {
                return notice;
            }
            await Task.Delay(100);
        }
        throw new TimeoutException($"no {type} notice for {key}: " + string.Join("; ", Notices.Where(n => n.Key == key).Select(n => n.Type + " " + n.Text)));
    }

    public Task<ITimerHost> HostRegister(IOwner owner)
    {
        Interlocked.Increment(ref Registrations);
        return Task.FromResult<ITimerHost>(new TimerHost
        {
            HostKey = HostKey, HeartingInterval = 120, LoadJobInterval = 600, Status = HostStatus.OnLine,
            LastHeartTime = DateTime.Now.ToLongTimeStamp()
        });
    }

    public Task HostJobsRegister(IOwner owner, params ITimerJob[] jobList)
    {
        foreach (var job in jobList)
        {
            Registered.Enqueue(job);
        }
        return Task.CompletedTask;
    }

    public Task<ITimerJob[]> GetRemoteJobs(IOwner owner)
    {
        Interlocked.Increment(ref RemoteJobsAsked);
        return Task.FromResult(Jobs.Values.ToArray<ITimerJob>());
    }

    public Task SendJobNotice(IOwner owner, string key, JobClientNoticeType action, string text)
    {
        Notices.Enqueue((key, action, text));
        return Task.CompletedTask;
    }

    public Task<ITimerJob> GetJob(IOwner owner, string key) => Task.FromResult<ITimerJob>(Jobs.TryGetValue(key, out var job) ? job : null);

    public Task<TJobContent> GetJobContent<TJobContent>(IOwner owner, string key) where TJobContent : IJobContent
    {
        return Task.FromResult(Jobs.TryGetValue(key, out var job) ? JsonSerializer.Deserialize<TJobContent>(job.Content) : default);
    }

    public Task AddJobLog(IJob job, string logMsg) => Task.CompletedTask;
    public Task AddTimerLog(IJob job, string logMsg, string timerStatus) => Task.CompletedTask;
    public Task AddHostLog(LogLevel level, string logMsg) => Task.CompletedTask;
    public override IMonitorInfo GetMonitorInfo() => null;
}
