using System.Threading;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 时间服务执行动作服务
    /// 用于执行动作
    /// </summary> 
    public interface ITimerJobActionExecutorService : IService
    {
        /// <summary>
        /// 载入任务
        /// </summary> 
        Task LoadJob(string key, bool force, bool runAtOnce);

        /// <summary>
        /// 动作
        /// </summary>
        Task UnloadJob(string key, string reason);
        /// <summary>
        /// 立刻执行任务，将任务加入队列
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="key"></param>
        object ExecuteJob(IOwner owner, string key);
        /// <summary>
        /// 动作表是否为空
        /// </summary> 
        bool IsEmpty { get; }
        /// <summary>
        /// 执行动作列表
        /// </summary>
        void ExecuteAllActions();
        /// <summary>
        /// 获取等待取消的取消令牌
        /// </summary>
        /// <param name="reset">是否重置</param>
        /// <returns></returns>
        CancellationToken GetWaitingCancellationToken(bool reset);
    }
}
