/*
 * Runs a background loop on the job host that calls the timer host service's RegisterHost at
 * intervals. The class attribute describes this as refreshing the host's expiry time in the
 * database. The loop first polls the service container every 100 ms until ITimerHostService
 * resolves. It then repeats register-and-sleep until the stopping token is cancelled.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Microsoft.Extensions.Hosting;

namespace Torlador.Melbetro.Job.HostedServices
{
    [MyClass(description: "JOB主机心跳通讯程序,该主机心跳保持执行程序（更新数据库记录中的过期时间） ", type: MyClassAttribute.ClassType.HostedService, mode: MyClassAttribute.UsingMode.NotSetting)]
    internal class HostHeartingHostedWorker : BackgroundService
    {
        /// <summary>
        /// 主机心跳检查定时器是否已启动
        /// </summary>
        private bool __HostHeartingTimerStarted;

        public HostHeartingHostedWorker()
        {
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Run(async () =>
            {
                var _hostService = ServicesContainer.GetService<ITimerHostService>();
                // This wait has no bound, and the stopping token is not checked while it runs.
                while (_hostService == null)
                {
                    await Task.Delay(100);
                    _hostService = ServicesContainer.GetService<ITimerHostService>();
                }

                //子线程已启动等待主线程中完成构造环境，所有类完成初始化
                while (!stoppingToken.IsCancellationRequested)
                {
                    if (!__HostHeartingTimerStarted)
                    {
                        //主机检查已停止
                        __HostHeartingTimerStarted = true;

                        //检查Host已到期的主机
                        _hostService.RegisterHost();

                        //检查结束
                        __HostHeartingTimerStarted = false;
                    }

                    //设置程序睡眠检查周期
                    int delay = 0;
                    // Intervals below 60 seconds are raised to 60. For example,
                    // IntervalForHearting 30 waits 60000 ms, and 120 waits 120000 ms.
                    if (_hostService.IntervalForHearting < 60)
                    {
                        delay = 60 * 1000;
                    }
                    else
                    {
                        delay = _hostService.IntervalForHearting * 1000; //秒 转 毫秒
                    }

                    // The delay is not given the stopping token, so cancellation is only seen
                    // after the current wait ends.
                    await Task.Delay(delay);
                }
                return;
            });
        }
    }
}
