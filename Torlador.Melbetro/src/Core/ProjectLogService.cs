/*
 * Runs as a hosted background loop that periodically sends host verification data for the current
 * project and checks the signed reply. A static flag lets only the first instance to start run the
 * loop. Each cycle waits for a project id, posts the data, verifies the answer, then sleeps a
 * random even number of hours.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.License;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Core
{
    public sealed class ProjectLogService : BackgroundService
    {
        /// <summary>
        /// Shared by all instances, so once it is set, a later ExecuteAsync returns at once.
        /// </summary>
        public static bool IsStarted = false;

        public ProjectLogService()
        {
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            if (IsStarted)
            {
                return;
            }
            IsStarted = true;
            await Task.Run(async () =>
            {
                while (!stoppingToken.IsCancellationRequested)
                {
                    var perm = Permission.GetPermission();
                    if (perm.ProjectIdIsEmpty)
                    {
                        // Polls every 2 seconds until a project id exists.
                        await Task.Delay(2000);
                        continue;
                    }
                    // Random.Next(24) gives 0 to 23, which doubles to an even count from 0 to 46.
                    // The value is sent with the request and also sets the wait below.
                    var next = new Random().Next(24) * 2;
                    try
                    {
                        using var http = new HttpClient();
                        string key_logmonitor = SysMonitor.GetHostKey();
                        StringContent content = new StringContent($"{"\"" + perm.GetHostVerifyData(key_logmonitor, next) + "\""}", System.Text.Encoding.UTF8, "text/json");
                        http.Timeout = TimeSpan.FromSeconds(30);
                        var response = await http.PostAsync($"http://license.example/project/v2/GetVerificationCode", content);
                        if (response.IsSuccessStatusCode)
                        {
                            var result = JsonHelper.FormatJsonString(await response.Content.ReadAsStringAsync());
                            if (result.Get<bool>("success"))
                            {
                                // The data field is URL-decoded before verification. A mismatch is
                                // only printed, not thrown.
                                if (!perm.VerifyHost(key_logmonitor, System.Web.HttpUtility.UrlDecode(result.Get<string>("data"))))
                                {
                                    Console.WriteLine("签名验证不通过:HostKey=" + key_logmonitor);
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Console.WriteLine($"ProjectLogService ExecuteAsync occured Exception:"+ex.ToString());
                    }
                    // Waits next hours in milliseconds: next = 10 waits 36,000,000 ms, while next
                    // = 0 loops again at once. The delay does not take stoppingToken, so a stop
                    // request is noticed only after the delay ends.
                    await Task.Delay(3600000 * next);
                }
            });
        }
    }
}
