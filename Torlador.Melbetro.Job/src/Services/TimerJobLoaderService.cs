using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Job.Services
{
    /// <summary>
    /// Queues a load for every job on this host that is due within the next load interval.
    /// </summary>
    public class TimerJobLoaderService : BaseService, ITimerJobLoaderService
    {
        IJobHostAdapterService _adapterService;
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

        public TimerJobLoaderService(IJobHostAdapterService adapterService) : base(false)
        {
            _adapterService = adapterService;
        }

        /// <summary>
        /// 加载下一休眠间隔时间内的任务
        /// </summary>
        public void LoadJobs()
        {
            var host = GetService<ITimerHostService>();
            var jobExcutor = GetService<ITimerJobExecutorService>();

            if (!host.IsRegisterHost)
            {
                // Returns without doing anything until the host is registered; the loader worker
                // retries on its next tick.
                return;
            }
            var current = DateTime.Now.ToLongTimeStamp();
            var list = _adapterService.GetJobList(host.HostKey);

            LogInfo(ResultCode.LogInfo, $"主机[{host.HostKey}({host.HostIp})]加载待执行任务(共：{list.Length}条)。[时间间隔:{host.IntervalForLoadJob}秒]");
            foreach (var job in list)
            {
                // Same window as LoadJob: interval plus ten seconds in milliseconds, so a job near
                // a tick boundary is not missed between two passes.
                if (host.GetNextTime(current, job) - current < 1000 * host.IntervalForLoadJob + 1000 * 10)
                {
                    // Only queued here; the executor worker runs the actual load when its delay is
                    // cancelled.
                    jobExcutor.PutJobToQueue(job, JobActionType.Load, "按计划加载");
                }
            }
        }

        #region Override
        public override object GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
