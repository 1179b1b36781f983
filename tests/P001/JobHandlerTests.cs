using System;
using System.Text;
using System.Text.Json;
using Torlador.Melbetro.Helpers;
using Xunit;

namespace Tests.P001;

/// <summary>
/// The Job handler of the site (015's DB scheduler, loaded through Plugins under Job/): jobs are rows of web_timer_job made
/// here (nothing in the site makes them), bound to the site's host (web-site, registered at start).
/// </summary>
[Collection("P001 sites")]
public class JobHandlerTests : IClassFixture<P001RuntimeSite>
{
    private readonly P001RuntimeSite _site;
    private readonly string _token;

    public JobHandlerTests(P001RuntimeSite site)
    {
        _site = site;
        _token = site.Login("p001job");
    }

    /// <summary>
    /// A shell job of this host that runs every 10 minutes (loaded when enabled: due within the hour) and may be run by hand; its code is kept GZip'd as the scheduler keeps it.
    /// </summary>
    private static string NewJob(bool disabled = false, string code = "echo hello", int interval = 600, long endTime = 0)
    {
        var key = "p001" + Guid.NewGuid().ToString("N").Substring(0, 12);
        P001Site.Scalar<int>("insert into web_timer_job (`key`, title, status, codetype, code, manualenabled, disabled, runhostid, runhosttype, isinterval, `interval`, endtime) " +
            "values (@k, 'p001 job', 'Created', 'Shell', @code, 1, @disabled, 'web-site', 'ComputeServer', 1, @interval, @end)",
            ("@k", key), ("@code", StringHelper.GZipCompressString(code, Encoding.UTF8)), ("@disabled", disabled ? 1 : 0), ("@interval", interval), ("@end", endTime));
        return key;
    }

    private JsonElement Data(string url) => _site.Get(url + "&___key=" + _token).GetProperty("data");

    private static string Status(string key) => P001Site.Scalar<string>("select status from web_timer_job where `key` = @k", ("@k", key));

    [Fact]
    public void AnExecutedJobRunsItsCodeAndWritesItsLog()
    {
        var key = NewJob();
        var job = Data($"Job/ExecuteJob?key={key}");
        Assert.Equal("hello\n", job.GetProperty("LastResult").GetString());
        Assert.Equal(1, job.GetProperty("Count").GetInt32());
        Assert.Equal("Completed", Status(key));
        P001Site.WaitFor(() => P001Site.Scalar<int>("select count(*) from web_timer_job_log where job_id = @k and log like '第1次执行成功,返回：hello%'", ("@k", key)) == 1);
    }

    // a failed script logs its exit code and, having written no error, its output
    [Fact]
    public void AFailedScriptJobLogsItsExitCodeAndOutput()
    {
        var key = NewJob(code: "echo about to fail; exit 3");
        Data($"Job/ExecuteJob?key={key}");
        P001Site.WaitFor(() => P001Site.Scalar<int>("select count(*) from web_timer_job_log where job_id = @k and log like '第1次执行失败：%3%about to fail%'", ("@k", key)) == 1);
    }

    [Fact]
    public void EnableJobLoadsADisabledJob()
    {
        var key = NewJob(disabled: true);
        Assert.False(Data($"Job/EnableJob?key={key}").GetProperty("Disabled").GetBoolean());
        Assert.Equal("Loaded", Status(key));
    }

    [Fact]
    public void DisableJobClosesAJob()
    {
        var key = NewJob();
        Data($"Job/EnableJob?key={key}");
        Assert.True(Data($"Job/DisableJob?key={key}").GetProperty("Disabled").GetBoolean());
        Assert.Equal("Closed", Status(key));
    }

    // a loaded job that runs every 3 seconds: once disabled (between runs) it runs no more, and stays disabled
    [Fact]
    public void ADisabledJobStopsRunning()
    {
        var key = NewJob(interval: 3);
        var weight = P001Site.Scalar<int>("select loadedweight from web_timer_job_host where hostid = 'web-site'");
        Data($"Job/EnableJob?key={key}");
        P001Site.WaitFor(() => Status(key) == "Completed");
        Data($"Job/DisableJob?key={key}");
        System.Threading.Thread.Sleep(4000);
        Assert.Equal("Closed", Status(key));
        Assert.Equal(1, P001Site.Scalar<int>("select disabled + 0 from web_timer_job where `key` = @k", ("@k", key)));
        // the weight it took is given back once
        Assert.Equal(weight, P001Site.Scalar<int>("select loadedweight from web_timer_job_host where hostid = 'web-site'"));
    }

    [Fact]
    public void AJobWhoseLastRunIsOverIsUnloaded()
    {
        var key = NewJob(interval: 1, endTime: DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 2500);
        Data($"Job/EnableJob?key={key}");
        P001Site.WaitFor(() => P001Site.Scalar<int>("select count(*) from web_timer_job_log where job_id = @k and log like 'Job任务已卸载：所有计划执行完%'", ("@k", key)) == 1);
    }

    // the notice's rule named its action "type", so no notice with the action the host's notify address carries got through
    [Fact]
    public void ALoadNoticeLoadsTheJob()
    {
        var key = NewJob();
        Assert.True(_site.Get($"Job/Notify?key={key}&action=Load").GetProperty("success").GetBoolean());
        Assert.Equal("Loaded", Status(key));
    }

    // a job that sleeps between its runs while its host beats, which keeps its host binding (expiretime) ahead: the host's
    // load pass (at a start, then each load interval) wakes it all the same
    [Fact]
    public void TheLoadPassWakesASleepingJob()
    {
        var key = NewJob();
        P001Site.Scalar<int>("update web_timer_job set status = 'Sleep', expiretime = @e where `key` = @k",
            ("@k", key), ("@e", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 3600 * 1000));
        using (new P001RuntimeSite())
        {
            P001Site.WaitFor(() => Status(key) == "Loaded");
        }
    }

    [Fact]
    public void TheCodeViewShowsAJobsCode()
    {
        Assert.Equal("echo hello", Data($"Job/GetCodeView?key={NewJob()}").GetString());
    }

    [Fact]
    public void TheHostListShowsTheSiteRegisteredAtStart()
    {
        var rows = Data("Job/GetHostList?pageIndex=0&pageSize=100").GetProperty("rows").EnumerateArray();
        Assert.Contains(rows, row => row.GetProperty("hostid").GetString() == "web-site" && row.GetProperty("notifyformaturl").GetString().EndsWith("Job/Notify?key={0}&action={1}"));
    }
}
