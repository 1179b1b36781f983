/*
 * Exposes job scheduling setup as a service by forwarding job provider and job worker
 * registrations to the shared HostedApp.Instance. Every instance of this service writes into that
 * same process-wide host and keeps no state of its own. InitialJobHost is a do-nothing hook that
 * derived classes may override.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hosts;
using Torlador.Melbetro.Job;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Hosts
{
    /// <summary>
    /// JobClientHostService
    /// </summary>
    public class JobClientHostService : BaseService,IJobClientHostService
    {

        #region Property
        /// <summary>
        /// 生存类型
        /// </summary>
        public override ServiceLifeScope LifeScope
        {
            // Transient: each resolution builds a new instance, which holds nothing of its own.
            get { return ServiceLifeScope.Transient; }
        }


        #endregion

        #region Methods
        /// <summary>
        /// JobClientHostService
        /// </summary>
        public JobClientHostService() : base(false)
        {//重写禁止心跳

        }
        /// <summary>
        /// Reports no monitoring data for this service.
        /// </summary>
        public override IMonitorInfo GetMonitorInfo() => null;
        /// <summary>
        /// 添加调度提供器
        /// </summary>
        /// <typeparam name="T">ITimerProvider</typeparam>
        public void AddJobProvider<T>()
            where T : ITimerProvider
        {
            // Unlike RegisterJobProvider, this needs no new() constraint on T, yet both end in the
            // same HostedApp call.
            HostedApp.Instance.AddJobProvider<T>();
        }
        /// <summary>
        /// 添加任务执行器
        /// </summary>
        /// <typeparam name="T">IJobWorker</typeparam>
        public void AddJobWorker<T>()
           where T : IJobWorker, new()
        {
            HostedApp.Instance.AddJobWorker<T>();
        }
        /// <summary>
        /// 注册调度提供器
        /// </summary>
        /// <typeparam name="T">ITimerProvider</typeparam>
        /// <returns></returns>
        public async Task RegisterJobProvider<T>() where T : ITimerProvider, new()
        {
            // The registration runs synchronously before the already-completed task is awaited, so
            // the returned task is finished by the time the call returns.
            HostedApp.Instance.AddJobProvider<T>(); await Task.CompletedTask;
        }
        /// <summary>
        /// 作业主机初始化
        /// </summary>
        /// <returns></returns>
        public virtual Task InitialJobHost() 
        {
            // The default does nothing and completes at once; derived classes may override it.
            return Task.CompletedTask;
        }

        #endregion
    }
}
