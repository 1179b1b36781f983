using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;

namespace Torlador.Melbetro.Hosts
{

    /// <summary>
    /// 任务执行器服务器
    /// </summary>
    public interface IJobClientHostService : IService
    {
        /// <summary>
        /// 添加执行器提供者
        /// </summary>
        /// <typeparam name="T"></typeparam>
        void AddJobProvider<T>() where T : ITimerProvider;
        /// <summary>
        /// 添加 JobWorker 类，外部实现JobWorker接口并引用到项目中，启动服务器时会自动识别并加载，为简便同时也支持模板，无需引用本地项目
        /// </summary>
        /// <typeparam name="T"></typeparam>
        void AddJobWorker<T>() where T : IJobWorker,new();
        /// <summary>
        /// 设置任务提供者
        /// </summary>
        Task RegisterJobProvider<T>() where T : ITimerProvider, new();
        /// <summary>
        /// 初始化任务执行器服务器
        /// </summary>
        /// <returns></returns>
        Task InitialJobHost();

    }
}
