/*
 * Runs a background loop that calls LoadRemoteJobs on the timer host service at intervals. The
 * class attribute describes this as syncing job settings from the management side into a set kept
 * apart from local jobs. The loop waits in 100 ms steps until ITimerHostService resolves from the
 * service container. It then alternates loading and sleeping until the stopping token is
 * cancelled.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Microsoft.Extensions.Hosting;

namespace Torlador.Melbetro.Job.HostedServices
{
    [MyClass(description: "管理JOB任务同步程序：创建一个JOB同步定时器,定时将管理端任务配置信息同步到本地（管理的任务与本地任务无关，是两套独立的任务）", type: MyClassAttribute.ClassType.HostedService, mode: MyClassAttribute.UsingMode.NotSetting)]
    internal class RemoteTimerJobLoadWorker : BackgroundService
    {
        /// <summary>
        /// JOB任务信息同步定时器是否已启动
        /// </summary>
        private bool __LoadJobsTimerStarted;

        public RemoteTimerJobLoadWorker()
        {
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Run(async () =>
            {
                var _hostService = ServicesContainer.GetService<ITimerHostService>();
                while (_hostService == null)
                {
                    await Task.Delay(100);
                    _hostService = ServicesContainer.GetService<ITimerHostService>();
                }

                //子线程已启动等待主线程中完成构造环境，所有类完成初始化
                while (!stoppingToken.IsCancellationRequested)
                {
                    if (!__LoadJobsTimerStarted)
                    {
                        //开始JOB信息同步
                        __LoadJobsTimerStarted = true;
                        // If LoadRemoteJobs throws, the exception leaves the loop and ends this
                        // worker's task, with the flag still set to true.
                        _hostService.LoadRemoteJobs();
                        __LoadJobsTimerStarted = false;
                    }

                    //设置程序睡眠检查周期
                    int delay = 0;
                    // Intervals under 300 seconds are raised to 300. For example,
                    // IntervalForLoadJob 60 gives a 300000 ms wait, and 600 gives 600000 ms.
                    if (_hostService.IntervalForLoadJob < 300)
                    {
                        delay = 300 * 1000;
                    }
                    else
                    {
                        delay = _hostService.IntervalForLoadJob * 1000; //秒 转 毫秒
                    }

                    await Task.Delay(delay);
                }
                return;
            });
        }
    }
}
