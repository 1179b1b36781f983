using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Job.Services;

namespace Torlador.Melbetro.Job.HostedServices
{
    /// <summary>
    /// JOB任务加载程序
    /// 并创建JOB加载定时器，并立即加载需要在一个时间间隔内执行的Job
    /// </summary> 
    [MyClass("JOB任务加载程序,并创建JOB加载定时器,并立即加载需要在一个时间间隔内执行的Job", MyClassAttribute.ClassType.Function)]
    public class JobTimerLoaderWorker: BackgroundService
    {
        bool __LoadJobsTimerStarted = false;

        public JobTimerLoaderWorker() 
        {
        }
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await Task.Run(async () =>
            {
                var _hostService = ServicesContainer.GetService<ITimerHostService>();
                var _jobLoader = ServicesContainer.GetService<ITimerJobLoaderService>();

                while (_hostService == null || _jobLoader==null)
                {
                    await Task.Delay(100);
                    _hostService = ServicesContainer.GetService<ITimerHostService>();
                    _jobLoader = ServicesContainer.GetService<ITimerJobLoaderService>();
                }

                while (!stoppingToken.IsCancellationRequested)
                {
                    // Jobs are loaded only after the heartbeat worker has registered the host.
                    if (!__LoadJobsTimerStarted && _hostService.IsRegisterHost)
                    {
                        __LoadJobsTimerStarted = true;
                        _jobLoader.LoadJobs();
                        __LoadJobsTimerStarted = false;
                    }
                    // Falls back to 5 minutes when the load interval is zero or negative; 60
                    // seconds becomes 60000 ms.
                    int ms =  5 * 60 * 1000;
                    if (_hostService.IntervalForLoadJob != 0 && _hostService.IntervalForLoadJob >= 0)
                    {
                        ms = _hostService.IntervalForLoadJob * 1000;
                    }
                   
                    await Task.Delay(ms);
                }
            });
        }
    }
}
