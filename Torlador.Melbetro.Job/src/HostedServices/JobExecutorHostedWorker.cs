using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Job.Services;
using Torlador.Melbetro.Job.Providers;

namespace Torlador.Melbetro.Job.HostedServices
{
    /// <summary>
    /// JOB任务执行程序
    /// Job系统本身不实现具体业务逻辑的执行工作；
    /// 仅根据执行计划触发JobProvider的执行
    /// </summary> 
    [MyClass("JOB任务执行程序,Job系统本身不实现具体业务逻辑的执行工作；仅根据执行计划触发JobProvider的执行", MyClassAttribute.ClassType.Function)]
    public class JobExecutorHostedWorker : BackgroundService
    {
        public JobExecutorHostedWorker() 
        {
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Run(async () =>
            {
                var _hostService = ServicesContainer.GetService<ITimerHostService>();
                var _executorService = ServicesContainer.GetService<ITimerJobExecutorService>();

                while (_hostService == null || _executorService == null)
                {
                    await Task.Delay(100);
                    _hostService = ServicesContainer.GetService<ITimerHostService>();
                    _executorService = ServicesContainer.GetService<ITimerJobExecutorService>();
                }

                //注册驱动程序
                _hostService.AddJobProvider<CodeExecuteTimerProvider>();
                _hostService.AddJobProvider<GCTimerProvider>();
                _hostService.AddJobProvider<HttpRequestTimerProvider>();

                while (!stoppingToken.IsCancellationRequested)
                {
                    try
                    {
                        // Actions stay queued until the host is registered.
                        if (!_executorService.IsEmpty && _hostService.IsRegisterHost)
                        {
                            _executorService.ExecuteAll();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex);
                    }
                    try
                    {
                        // Waits up to 10 minutes but wakes as soon as a job is queued; reset gives
                        // a new token after each cancel.
                        await Task.Delay(10 * 60 * 1000, _executorService.GetWaitingCancellationToken(true));
                    }
                    catch { }
                }
            });
        }
    }
}
