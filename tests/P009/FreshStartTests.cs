using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using MySql.Data.MySqlClient;
using Xunit;

namespace Tests.P009;

/// <summary>
/// The program as the README starts it (its build of Server/, run from Server/), in a process of its own on an empty
/// database of its own: a new user's first start.
/// </summary>
public sealed class FreshStartTests : IDisposable
{
    private readonly string _database = "backend_fresh_" + Environment.ProcessId;
    private readonly StringBuilder _output = new();
    private Process _process;
    private HttpClient _client;

    public FreshStartTests() => Sql($"DROP DATABASE IF EXISTS {_database}; CREATE DATABASE {_database}", "");

    public void Dispose()
    {
        Stop();
        Sql($"DROP DATABASE IF EXISTS {_database}", "");
    }

    private object Sql(string sql, string database = null)
    {
        using var connection = new MySqlConnection($"Server=127.0.0.1;Port=3306;Database={database ?? _database};Uid=backend;Pwd=backend;");
        connection.Open();
        return new MySqlCommand(sql, connection).ExecuteScalar();
    }

    private long Count(string sql) => Convert.ToInt64(Sql(sql));

    /// <summary>starts the program and waits for its start jobs' rows</summary>
    private string Start()
    {
        var testsBin = AppContext.BaseDirectory;
        var tests = $"{Path.DirectorySeparatorChar}tests{Path.DirectorySeparatorChar}";
        var serverDir = Path.Combine(testsBin.Substring(0, testsBin.LastIndexOf(tests)), "Server");
        var port = P009Server.FreePort();
        var start = new ProcessStartInfo("dotnet", $"{Path.Combine(testsBin.Substring(testsBin.LastIndexOf(tests) + tests.Length), "Server.dll")} --Urls=http://127.0.0.1:{port} " +
            $"--Database:ConnectionString=Server=127.0.0.1;Port=3306;Database={_database};Uid=backend;Pwd=backend; --Message:PipePort={P009Server.FreePort()} " +
            $"--MessageClient:ServerEndpoint=http://127.0.0.1:{port}/message/{{channel}} --MessageClient:ClientCallbackUrl=http://127.0.0.1:{port}/notifymessage/{{channel}}")
        { WorkingDirectory = serverDir, RedirectStandardOutput = true, RedirectStandardError = true };
        lock (_output) _output.Clear();
        _process = Process.Start(start);
        _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.ErrorDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        _client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };
        // a first start makes every table, which can take a minute or more while other tests load the database (3 min at most)
        for (var i = 0; i < 900 && !_process.HasExited && !Answers("Index"); i++) Thread.Sleep(200);
        lock (_output) Assert.True(Answers("Index"), "the program did not answer /Index:\n" + _output);
        Until("select (select count(*) from dev_page_m where page_no <> '') >= 3 and (select count(*) from dev_api) > 0 and (select count(*) from dev_enum_lang) > 0");
        lock (_output) return _output.ToString();
    }

    /// <summary>waits (60 s at most) for a condition on the database, then 2 s for the log writes behind it</summary>
    private void Until(string condition)
    {
        for (var i = 0; i < 300 && Count(condition) == 0; i++) Thread.Sleep(200);
        Thread.Sleep(2000);
    }

    private bool Answers(string url)
    {
        try { return _client.GetAsync(url).Result.IsSuccessStatusCode; }
        catch (AggregateException) { return false; }
    }

    private void Stop()
    {
        if (_process == null) return;
        _process.Kill(true);
        _process.WaitForExit();
        _process = null;
    }

    private static string[] Errors(string output) => output.Split('\n').Where(l => l.Contains("【Error】") || l.StartsWith("fail:")).ToArray();

    private JsonElement Post(string url, string form, string token = null)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded") };
        request.Headers.Add("X-Requested-With", "XMLHttpRequest");
        request.Headers.Add("clientId", "a1b2c3d4e5f60718293a4b5c6d7e8f90");
        if (token != null) request.Headers.Add("token", token);
        var text = _client.Send(request).Content.ReadAsStringAsync().Result;
        return JsonDocument.Parse(text == "" ? "{}" : text).RootElement;
    }

    [Fact]
    public void AFirstStartMakesEveryTableAndViewAndLogsNoError()
    {
        var output = Start();

        Assert.True(Errors(output).Length == 0, string.Join("\n", Errors(output)));
        Assert.Equal(0, Count($"select count(*) from dev_model m where not exists (select 1 from information_schema.tables t where t.table_schema = '{_database}' and t.table_name = m.table_name)"));
        Assert.Equal(4, Count($"select count(*) from information_schema.tables where table_schema = '{_database}' and table_name in ('log_info', 'admin_page', 'v_admin_menu', 'obroren_log')"));
        Assert.True(Count("select count(*) from log_info where content like '%InitialTablesStart%'") > 0);
    }

    [Fact]
    public void OrmTestingSavesEveryModelAndTheNextStartGoesOn()
    {
        var output = Start();
        var phone = "139" + Random.Shared.Next(10000000, 99999999);
        Post("Account/GetCaptcha", $"usageType=MemberUserLogin&user={phone}&channelType=PhoneNumber&browserId=b1");
        // the captcha's console line may reach this process some time after the answer (10 s at most)
        var captcha = "";
        for (var i = 0; i < 50 && captcha == ""; i++)
        {
            Thread.Sleep(200);
            lock (_output) output = _output.ToString();
            captcha = Regex.Match(output, $"PhoneNumber {phone}: .* captcha (\\S+), valid").Groups[1].Value;
        }
        var token = Post("Account/LoginByCaptcha", $"captcha={captcha}&captchaChannel={phone}&browserId=b1").GetProperty("data").GetProperty("token").GetString();

        foreach (var action in new[] { "TestAllNullValue", "TestAllEmptyValue" })
        {
            Assert.False(Post("testing/orm/" + action, "", token).TryGetProperty("success", out var success) && !success.GetBoolean(), action);
        }
        Assert.True(Count("select count(*) from dev_model where full_name is null") > 0);
        Stop();
        Start();
        Until("select count(*) = 0 from dev_model where full_name is null");
        lock (_output) output = _output.ToString();

        Assert.True(Errors(output).Length == 0, string.Join("\n", Errors(output)));
        Assert.Equal(0, Count("select count(*) from dev_model where full_name is null"));
    }
}
