/*
 * Runs a background job that wakes at 03:00, deletes old rows from each log kind in batches of
 * 1000, and then sleeps again. Retention differs per kind, counted back from today's midnight. If
 * any kind returns a full batch, more rows may remain, so the next pass runs after 60 seconds
 * instead of the next night.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Log;
using System;

namespace Torlador.Melbetro.Logger.HostedServices
{
    /// <summary>
    /// Log日志记录清除服务:每隔天清除Log日志
    /// </summary>
    [MyClass("每天凌晨3点,清除Log日志", MyClassAttribute.ClassType.HostedService)]
    public class LogClearService : Microsoft.Extensions.Hosting.BackgroundService
    {
        public LogClearService():base() { }

        protected override async System.Threading.Tasks.Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
        {
            // With no delete service registered, the job ends immediately.
            var logDeleteService = ServicesContainer.GetService<Core.ILogDeleteService>();

            if (logDeleteService == null)return;
            //每次删除记录条目数
            int limit = 1000;
            var notification = false;

            while (stoppingToken.IsCancellationRequested == false)
            {
                DateTime runtime;
                // This branch runs when the last pass filled a batch.
                if (notification)
                    runtime = DateTime.Now.AddSeconds(60);
                else
                    runtime = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, DateTime.Now.Day, 3, 0, 0).AddDays(1);

                try
                {
                    // Cancellation is swallowed, so a stop request still runs one deletion pass
                    // before the while check ends the loop.
                    await System.Threading.Tasks.Task.Delay(runtime - System.DateTime.Now, stoppingToken);
                }
                catch (System.Threading.Tasks.TaskCanceledException)
                {
                }
                catch (System.Exception)
                {

                }
                int nCount = 0;
                // The cut-offs are midnight today minus the retention; AddDays(-7) keeps the
                // current day plus seven whole days.
                DateTime endTime = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, DateTime.Now.Day);

                notification = false;
                //删除各个日志记录时间：系统日志[DbSqlLog DebugLog]:24h，系统日志[InfoLog ]：7天，系统日志[WarnLog ]：5天，系统日志[ErrorLog]/功能日志[ApiLog]：3天
                try
                {
                    nCount = logDeleteService.DeleteDbSqlLogs(endTime.AddDays(-1), limit);
                    // The flags are OR-ed, so one full batch from any kind triggers the quick
                    // rerun.
                    notification |= (nCount == limit);

                    nCount = logDeleteService.DeleteDebugLogs(endTime.AddDays(-1), limit);
                    notification |= (nCount == limit);

                    nCount = logDeleteService.DeleteInfoLogs(endTime.AddDays(-7), limit);
                    notification |= (nCount == limit);

                    nCount = logDeleteService.DeleteWarnLogs(endTime.AddDays(-5), limit);
                    notification |= (nCount == limit);

                    nCount = logDeleteService.DeleteErrorLogs(endTime.AddDays(-3), limit);
                    notification |= (nCount == limit);

                    nCount = logDeleteService.DeleteApiLogs(endTime.AddDays(-3), limit);
                    notification |= (nCount == limit);
                }
                catch (System.Exception)
                {
                    // A failed delete (the database down, say) ends this pass; the next run tries again.
                }

            }
        }
    }
}
