using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// JobHost的客户端服务定义
    /// </summary>
    public interface IJobClientHostService : IService
    {
        /// <summary>
        /// 添加任务调度器
        /// </summary>
        /// <typeparam name="T"></typeparam>
        void AddJobProvider<T>() where T : ITimerProvider;
        /// <summary>
        /// 添加任务执行Worker
        /// </summary>
        /// <typeparam name="T"></typeparam>
        void AddJobWorker<T>() where T : IJobWorker, new();
        /// <summary>
        /// 注册Job Provider
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        Task RegisterJobProvider<T>() where T : ITimerProvider, new();
        /// <summary>
        /// 初始化Job Host
        /// </summary>
        /// <returns></returns>
        Task InitialJobHost();
    }
}
