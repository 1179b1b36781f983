using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务提供者使用的限时任务动作队列，用于添加和控制指定任务的相关动作
    /// </summary>
    public interface ITimerJobActionService : IService
    {
        /// <summary>
        /// 将任务放入队列
        /// </summary>
        /// <param name="jobKey"></param>
        /// <param name="action"></param>
        /// <param name="description"></param>
        Task PutJobToQueue(string jobKey, JobActionType action, string description);
        /// <summary>
        /// 将任务放入队列
        /// </summary>
        /// <param name="job"></param>
        /// <param name="action"></param>
        /// <param name="description"></param>
        void PutJobToQueue(ITimerJob job, JobActionType action, string description);
    }
}
