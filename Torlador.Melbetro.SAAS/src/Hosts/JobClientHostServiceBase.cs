/*
 * Abstract singleton base for timer-job client host services. Subclasses supply InitialJobHost,
 * while the shared members pass provider and worker registrations straight to the process-wide
 * HostedApp.Instance. No registration state is kept on this object, so registrations from any
 * instance end up in the same host.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hosts;
using Torlador.Melbetro.Job;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS.Hosts
{
    /// <summary>
    /// 定时任务Client服务主机服务基础类型
    /// </summary>
    public abstract class JobClientHostServiceBase : BaseService, IJobClientHostService
    {
        /// <summary>
        /// 异步初始化定时任务主机
        /// </summary>
        public abstract Task InitialJobHost();

        /// <summary>
        /// 服务生命周期
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// 构造函数
        /// </summary>
        public JobClientHostServiceBase() : base(false)
        {
        }

        #region IJobClientHostService



        /// <summary>
        /// 初始化定时任务
        /// </summary>
        /// <typeparam name="T">定时任务类型</typeparam>
        public void AddJobProvider<T>() where T : ITimerProvider
        {
            // Providers added through any instance reach the one global host object.
            HostedApp.Instance.AddJobProvider<T>();
        }

        /// <summary>
        /// 初始化定时任务 工作进程
        /// </summary>
        public void AddJobWorker<T>() where T : IJobWorker, new()
        {
            // The new() constraint lets the host create worker instances itself.
            HostedApp.Instance.AddJobWorker<T>();
        }

        /// <summary>
        /// 异步注册定时任务到定时任务服务
        /// </summary>
        public async Task RegisterJobProvider<T>() where T : ITimerProvider, new()
        {
            // Makes the same call as AddJobProvider, so the work finishes before the method
            // returns. Because the method is async, an exception from the call is stored in the
            // returned task rather than thrown directly.
            HostedApp.Instance.AddJobProvider<T>(); await Task.CompletedTask;
        }




        #endregion
    }
}
