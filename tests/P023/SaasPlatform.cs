using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Tests.P023;

/// <summary>
/// The SAAS platform stand-in (stubs/SaasPlatform), which .ci/servers starts on 127.0.0.1:5200, where the program's
/// Saas:LoginUrl points: what it holds, read through its operators' API, and the jobs its operators add for a host.
/// </summary>
public static class SaasPlatform
{
    private static readonly HttpClient Client = new() { BaseAddress = new Uri("http://127.0.0.1:5200/") };

    /// <summary>
    /// When this test process started: the platform keeps what every earlier run sent.
    /// </summary>
    public static readonly long Since = new DateTimeOffset(Process.GetCurrentProcess().StartTime).ToUnixTimeMilliseconds();

    public static JsonElement[] List(string list) =>
        JsonDocument.Parse(Client.GetStringAsync("admin/" + list).Result).RootElement.EnumerateArray()
            .Where(item => !item.TryGetProperty("time", out var time) || time.GetInt64() >= Since).ToArray();

    public static void AddJob(object job) => Client.PostAsJsonAsync("admin/jobs", job).Result.EnsureSuccessStatusCode();

    /// <summary>
    /// A job action of the platform's operators for the job's host (015 JobActionType), which the platform publishes as a job
    /// action message through the message server whose HTTP end is given.
    /// </summary>
    public static void SendJobAction(string key, string action, string messageServer) =>
        Client.PostAsJsonAsync($"admin/jobs/{key}/actions", new { action, text = "平台操作", messageServer }).Result.EnsureSuccessStatusCode();

    /// <summary>
    /// The first item of the list that matches, once the platform has it.
    /// </summary>
    public static async Task<JsonElement> WaitAsync(string list, Func<JsonElement, bool> match, int seconds = 30)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until)
        {
            var found = List(list).Where(match).ToArray();
            if (found.Length > 0)
            {
                return found[0];
            }
            await Task.Delay(200);
        }
        Assert.Fail($"the platform's {list} hold none that matches: {string.Join("; ", List(list).Select(item => item.ToString()).TakeLast(10))}");
        return default;
    }

    public static string Get(this JsonElement item, string name) => item.TryGetProperty(name, out var value) ? value.ToString() : null;
}
