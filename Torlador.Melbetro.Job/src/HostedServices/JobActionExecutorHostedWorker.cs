/*
 * Runs pending job actions in a background loop once the container can resolve both the host
 * service and the executor service. Each pass calls ExecuteAllActions when the executor reports
 * work, then sleeps on a cancellation token the executor supplies, so the executor can wake this
 * loop early. Exceptions are written to the console and the loop carries on, so one failing pass
 * does not end the worker.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Microsoft.Extensions.Hosting;

namespace Torlador.Melbetro.Job.HostedServices
{
    using Exception = System.Exception;
    [MyClass(description: "JOB任务执行程序,Job系统本身不实现具体业务逻辑的执行工作；仅根据执行计划触发JobProvider的执行", type: MyClassAttribute.ClassType.HostedService, mode: MyClassAttribute.UsingMode.NotSetting)]
    internal class JobActionExecutorHostedWorker : BackgroundService
    {
        public JobActionExecutorHostedWorker()
        {
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Run(async () =>
            {
                var hostService = ServicesContainer.GetService<ITimerHostService>();
                var _executorService = ServicesContainer.GetService<ITimerJobActionExecutorService>();

                // Both services must resolve before the loop starts. Each retry polls every 100 ms
                // and ignores stoppingToken.
                while (hostService == null || _executorService == null)
                {
                    await Task.Delay(100);
                    hostService = ServicesContainer.GetService<ITimerHostService>();
                    _executorService = ServicesContainer.GetService<ITimerJobActionExecutorService>();
                }

                // stoppingToken is checked only here, so a stop request takes effect only after
                // the current run and sleep finish.
                while (!stoppingToken.IsCancellationRequested)
                {
                    try
                    {
                        // When IsEmpty is true the call is skipped, but the sleep below still
                        // runs.
                        if (!_executorService.IsEmpty)
                        {
                            _executorService.ExecuteAllActions();
                        }

                        // Sleeps up to ten minutes. The executor's token lets a newly queued
                        // action cut the sleep short, and the resulting cancellation is caught
                        // below.
                        await Task.Delay(10 * 60 * 1000, _executorService.GetWaitingCancellationToken(true));
                    }
                    catch (TaskCanceledException)
                    {
                        // 取消休眠
                        Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Debug】【JobHost日志】- JobActionExecutorHostedWorker取消休眠");
                    }
                    catch (Exception ex)
                    {
                        // Any other exception, including one thrown by ExecuteAllActions, is
                        // printed in full and the loop continues.
                        Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Debug】【JobHost日志】- ExecuteAllActions发生异常：{ex.ToString()}");
                    }
                }
                return;
            });
        }
    }
}
