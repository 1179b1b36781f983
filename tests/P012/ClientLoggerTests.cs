using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using MySql.Data.MySqlClient;
using Tests.P001;
using Tests.P009;
using Tests.P013;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.ClientLogger.Models;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi;
using Xunit;

namespace Tests.P012;

/// <summary>
/// The ClientLogger plug-in (012) in the started program: browsers post their logs to ClientLog/Log (saved after the
/// answer), the admin lists and reads them, switches the page log levels, and the daily purge deletes old rows.
/// </summary>
[Collection(P013App.Name)]
public class ClientLoggerTests : IClassFixture<P009Server>
{
    private const string Db = "Server=127.0.0.1;Port=3306;Database=backend;Uid=backend;Pwd=backend;";
    private readonly P009Server _server;

    public ClientLoggerTests(P009Server server) => _server = server;

    private static IDBSession Session => Torlador.Melbetro.ClientLogger.Config.GetConfig().DbSession;

    private JsonElement Post(string url, params (string Name, string Value)[] form)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)))
        };
        request.Headers.Add("X-Requested-With", "XMLHttpRequest");
        return JsonDocument.Parse(_server.Client.Send(request).Content.ReadAsStringAsync().Result).RootElement;
    }

    /// <summary>
    /// Posts page action logs of the given level, one per (message, type), as a browser script does (logData[i][...]).
    /// </summary>
    private void PostLogs(string level, params (string Message, string Type)[] logs)
    {
        var form = new List<(string, string)> { ("pageLogType", level), ("user", "p012"), ("logTime", DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString()) };
        for (var i = 0; i < logs.Length; i++)
        {
            form.Add(($"logData[{i}][message]", logs[i].Message));
            form.Add(($"logData[{i}][type]", logs[i].Type));
        }
        Assert.True(Post("ClientLog/Log?___api=PageLog", form.ToArray()).GetProperty("success").GetBoolean());
    }

    private static PageActionLog Find(string message) =>
        MyType.GetObjects<PageActionLog>(Session, null, x => x.Message == message).FirstOrDefault();

    private static PageActionLog WaitFor(string message)
    {
        for (var i = 0; i < 50; i++)
        {
            var log = Find(message);
            if (log != null) return log;
            Thread.Sleep(100);
        }
        throw new Exception($"the log {message} was not saved");
    }

    private static string NewMessage() => "p012-" + Guid.NewGuid().ToString("N");

    [Fact]
    public void ABrowserLogIsSavedWithTheRequestsClientInfo()
    {
        var message = NewMessage();
        PostLogs("Error", (message, "Error"));

        var log = WaitFor(message);
        Assert.Equal(PageActionType.Error, log.Type);
        Assert.Equal(ClientLogType.PageAction, log.LogType);
        Assert.Equal("p012", log.User);
        Assert.Equal("127.0.0.1", log.ClientIp);
        Assert.Equal(ServicesContainer.ProjectId, log.ProjectId);

        // a page view goes to its own table
        var page = "/p012/" + Guid.NewGuid().ToString("N");
        Assert.True(Post("ClientLog/PageView", ("user", "p012"), ("logTime", "1760000000000"), ("logData[0][page]", page)).GetProperty("success").GetBoolean());
        for (var i = 0; i < 50 && MyType.GetObjects<PageViewLog>(Session, null, x => x.Page == page).Length == 0; i++) Thread.Sleep(100);
        Assert.Equal("p012", MyType.GetObjects<PageViewLog>(Session, null, x => x.Page == page).Single().User);
    }

    [Fact]
    public void ALogKeepsNoCredentialOfItsRequest()
    {
        var message = NewMessage();
        var request = new HttpRequestMessage(HttpMethod.Post, "ClientLog/Log?___api=PageLog")
        {
            Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["pageLogType"] = "Error", ["user"] = "p012",
                ["logTime"] = "1760000000000", ["logData[0][message]"] = message, ["logData[0][type]"] = "Error" })
        };
        request.Headers.TryAddWithoutValidation("Authorization", "p012-credential");
        Assert.True(_server.Client.Send(request).IsSuccessStatusCode);

        var authorization = WaitFor(message).Authorization;
        Assert.False(string.IsNullOrEmpty(authorization));
        Assert.DoesNotContain("p012-credential", authorization);
    }

    [Fact]
    public void APageTimingIsSavedWithItsRequestAndBlankScreenTimes()
    {
        var user = NewMessage();
        Assert.True(Post("ClientLog/PageTiming", ("user", user), ("logTime", "1760000000000"), ("logData[navigationStart]", "1000"),
            ("logData[domainLookupStart]", "1100"), ("logData[domainLookupEnd]", "1120"), ("logData[requestStart]", "1200"),
            ("logData[responseStart]", "1300"), ("logData[responseEnd]", "1450")).GetProperty("success").GetBoolean());

        const string sql = "select concat(request_duration, ' ', white_duration) from log_p_timing where op_user = @u";
        P001Site.WaitFor(() => P001Site.Scalar<string>(sql, ("@u", user)) != null);
        // the request lasts from its start to the response's end, the blank screen from the navigation to the first byte
        Assert.Equal("250 300", P001Site.Scalar<string>(sql, ("@u", user)));
    }

    [Fact]
    public void ThePageLogLevelSwitchDecidesWhichLogsAreKept()
    {
        // the program starts the plug-in with the page levels Warn and Error
        Assert.False(_server.Get("ClientLog/GetLogLevel").GetProperty("data").GetProperty("Info").GetBoolean());
        var (dropped, marker, kept) = (NewMessage(), NewMessage(), NewMessage());
        PostLogs("Info", (dropped, "Info"));
        PostLogs("Error", (marker, "Error"));
        WaitFor(marker);
        Assert.Null(Find(dropped));

        var levels = Post("ClientLog/SetPageLogLevel", ("pageLogLevel", "Info"), ("enable", "true"));
        try
        {
            Assert.True(levels.GetProperty("data").GetProperty("Info").GetBoolean());
            PostLogs("Info", (kept, "Info"));
            Assert.Equal(PageActionType.Info, WaitFor(kept).Type);
        }
        finally
        {
            Post("ClientLog/SetPageLogLevel", ("pageLogLevel", "Info"), ("enable", "false"));
        }
    }

    [Fact]
    public void TheAdminListsTheNewestLogsOfTheProjectAndReadsOne()
    {
        var message = NewMessage();
        PostLogs("Error", (message, "Error"));
        var key = WaitFor(message).Key;

        var page = _server.Get("ClientLog/GetLogList/PageAction?pagesize=20&pageindex=0&where=[]&sort=[]").GetProperty("data");
        Assert.Equal("Torlador.Melbetro.ClientLogger.Models.PageActionLog", page.GetProperty("modeltype").GetString());
        Assert.Contains(page.GetProperty("rows").EnumerateArray(), r => r.GetProperty("Key").GetString() == key);

        var one = _server.Get($"ClientLog/GetLog/PageAction?key={key}&modeltype=PageAction").GetProperty("data");
        Assert.Equal(message, one.GetProperty("Message").GetString());
    }

    [Fact]
    public void ThePurgeDeletesOnlyErrorLogsOlderThanTheCutoff()
    {
        var (old, fresh, oldWarn) = (NewMessage(), NewMessage(), NewMessage());
        PostLogs("Error", (old, "Error"), (fresh, "Error"), (oldWarn, "Warn"));
        foreach (var message in new[] { old, fresh, oldWarn }) WaitFor(message);
        using (var connection = new MySqlConnection(Db))
        {
            connection.Open();
            var command = new MySqlCommand("update log_p_action set create_time = @time where message in (@old, @warn)", connection);
            command.Parameters.AddWithValue("@time", DateTime.Now.AddDays(-4));
            command.Parameters.AddWithValue("@old", old);
            command.Parameters.AddWithValue("@warn", oldWarn);
            Assert.Equal(2, command.ExecuteNonQuery());
        }

        // as the daily purge (DbLogClearService) does: error logs are kept 3 days
        ServicesContainer.GetService<IClientLogDeleteService>().DeleteErrorLogs(DateTime.Now.AddDays(-3));

        Assert.Null(Find(old));
        Assert.NotNull(Find(fresh));
        Assert.NotNull(Find(oldWarn));
    }

    [Fact]
    public void ACommittedBatchIsNotWrittenAgainByTheThreadsNextCommit()
    {
        var service = ServicesContainer.GetService<IClientLogService>();
        var message = NewMessage();
        service.BeginCapture();
        service.Error(null, null, null, null, 0, 0, null, 0, "p012", null, new RequestJson { { "message", message }, { "type", "Error" } });
        service.CommitCapture();
        var log = Find(message);
        Assert.NotNull(log);
        MyType.DeleteObjects(Session, null, log);

        service.BeginCapture();
        service.CommitCapture();
        Assert.Null(Find(message));
    }
}
