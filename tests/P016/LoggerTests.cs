using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using MySql.Data.MySqlClient;
using Tests.P009;
using Tests.P013;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Logger.Core;
using Torlador.Melbetro.Logger.Models;
using Torlador.Melbetro.ORM;
using Xunit;

namespace Tests.P016;

public enum P016Code
{
    [Text("p016|{0}")]
    Mark = 1
}

/// <summary>
/// The Logger plug-in (016) in the started program: the core log service's entries and the API requests go to their
/// log tables, and the delete service (the daily purge's) removes old entries in batches.
/// </summary>
[Collection(P013App.Name)]
public class LoggerTests : IClassFixture<P009Server>
{
    private readonly P009Server _server;

    public LoggerTests(P009Server server) => _server = server;

    private static IDBSession Session => Torlador.Melbetro.Logger.Config.GetConfig().DbSession;

    private static string NewMarker() => "p016-" + Guid.NewGuid().ToString("N");

    private static T[] WaitFor<T>(System.Linq.Expressions.Expression<Func<T, bool>> where, int count = 1) where T : LogBase, new()
    {
        for (var i = 0; i < 50; i++)
        {
            var list = MyType.GetObjects(Session, null, where);
            if (list.Length >= count) return list;
            Thread.Sleep(100);
        }
        throw new Exception("the log was not saved");
    }

    [Fact]
    public void AnEntryOfTheLogServiceIsSavedAndListedByTheProvider()
    {
        var marker = NewMarker();
        ServicesContainer.GetService<ILogService>().Info(P016Code.Mark, marker);

        var log = WaitFor<InfoLog>(p => p.Content.Contains(marker)).Single();
        Assert.Equal("(1)p016", log.Title);

        var provider = ServicesContainer.GetService<ILogService>().GetAllInnerServices().Single(p => p.GetType().Name == "DbLogProvider");
        Assert.Equal(log.Key, provider.ListLogs(marker, LogLevel.Info, 10, 0).Cast<LogBase>().Single().Key);
        Assert.Contains(marker, provider.GetLog(LogLevel.Info, log.Key).Content);
    }

    [Fact]
    public void AnApiRequestIsSavedWithItsResponse()
    {
        var marker = NewMarker();
        var request = new HttpRequestMessage(HttpMethod.Get, $"P009Test/Count?count=5&m={marker}");
        request.Headers.Add("X-Requested-With", "XMLHttpRequest");
        request.Headers.TryAddWithoutValidation("Authorization", "p016-credential");
        var answer = JsonDocument.Parse(_server.Client.Send(request).Content.ReadAsStringAsync().Result).RootElement;
        Assert.Equal(5, answer.GetProperty("data").GetInt32());

        for (var i = 0; i < 50 && MyType.GetObjects<ApiLog>(Session, null, p => p.URL.Contains(marker)).Length == 0; i++) Thread.Sleep(100);
        var log = MyType.GetObjects<ApiLog>(Session, null, p => p.URL.Contains(marker)).Single();
        Assert.Equal("GET", log.Method);
        Assert.Matches("\"data\":\\s*5", log.ResponseData);
        // the request's credential is not kept, only a hash that tells callers apart
        Assert.False(string.IsNullOrEmpty(log.Authorization));
        Assert.DoesNotContain("p016-credential", log.Authorization);
    }

    [Fact]
    public void TheDeleteServiceRemovesOnlyOldEntriesAndAtMostItsLimit()
    {
        var marker = NewMarker();
        var log = ServicesContainer.GetService<ILogService>();
        for (var i = 0; i < 4; i++) log.Info(P016Code.Mark, marker);
        var keys = WaitFor<InfoLog>(p => p.Content.Contains(marker), 4).Select(p => p.Key).ToArray();
        using (var connection = new MySqlConnection("Server=127.0.0.1;Port=3306;Database=backend;Uid=backend;Pwd=backend;"))
        {
            connection.Open();
            var command = new MySqlCommand("update log_info set create_time = @time where `key` in (@k0, @k1, @k2)", connection);
            command.Parameters.AddWithValue("@time", DateTime.Now.AddDays(-10));
            for (var i = 0; i < 3; i++) command.Parameters.AddWithValue("@k" + i, keys[i]);
            Assert.Equal(3, command.ExecuteNonQuery());
        }

        // as the daily purge (LogClearService) does: info entries are kept 7 days, deleted in batches
        Assert.Equal(2, ServicesContainer.GetService<ILogDeleteService>().DeleteInfoLogs(DateTime.Now.AddDays(-7), 2));
        Assert.Equal(1, ServicesContainer.GetService<ILogDeleteService>().DeleteInfoLogs(DateTime.Now.AddDays(-7), 2));
        Assert.Equal(new[] { keys[3] }, MyType.GetObjects<InfoLog>(Session, null, p => p.Content.Contains(marker)).Select(p => p.Key).ToArray());
    }
}
