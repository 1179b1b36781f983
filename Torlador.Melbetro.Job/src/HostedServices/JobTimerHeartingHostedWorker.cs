using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Job.Services;

namespace Torlador.Melbetro.Job.HostedServices
{
    /// <summary>
    /// JOB主机心跳通讯程序
    /// 该主机心跳保持执行程序（更新数据库记录中的过期时间）
    /// </summary> 
    [MyClass("JOB主机心跳通讯程序,该主机心跳保持执行程序（更新数据库记录中的过期时间） ", MyClassAttribute.ClassType.Function)]
    public class JobTimerHeartingHostedWorker : BackgroundService
    {
        /// <summary>
        /// Guards against a registration overlapping within this worker; it is set and cleared
        /// around one synchronous call.
        /// </summary>
        bool __HostHeartingTimerStarted = false;

        public JobTimerHeartingHostedWorker() 
        {
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Run(async () =>
            {
                var _heartingService = ServicesContainer.GetService<ITimerHostHeartingService>();
                var _hostService = ServicesContainer.GetService<ITimerHostService>();

                // Polls every 100 ms until the container can supply both services.
                while (_heartingService == null || _hostService == null)
                {
                    await Task.Delay(100);
                    _heartingService = ServicesContainer.GetService<ITimerHostHeartingService>();
                    _hostService = ServicesContainer.GetService<ITimerHostService>();
                }

                while (!stoppingToken.IsCancellationRequested)
                {
                    if (!__HostHeartingTimerStarted)
                    {
                        __HostHeartingTimerStarted = true;
                         // Registering again on every tick acts as the heartbeat that keeps the
                         // host record alive.
                         _heartingService.RegisterHost();
                        __HostHeartingTimerStarted = false;
                    }
                    // Falls back to 5 minutes when the heartbeat interval is zero or negative;
                    // otherwise the interval in seconds is turned into milliseconds, so 30 becomes
                    // 30000.
                    int ms = 5 * 60 * 1000;
                    if (_hostService.IntervalForHearting!=0 && _hostService.IntervalForHearting>=0)
                    {
                        ms = _hostService.IntervalForHearting * 1000;
                    }
                    
                    // No stopping token is passed, so a shutdown is only noticed after the current
                    // delay ends.
                    await Task.Delay(ms);
                }
            });
        }
    }
}
