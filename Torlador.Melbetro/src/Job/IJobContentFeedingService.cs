using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务内容数据服务
    /// </summary>
    public interface IJobContentFeedingService : IService
    {
        /// <summary>
        /// 获取任务关联的数据内容
        /// </summary>
        /// <typeparam name="TJobContent">任务内容类</typeparam>
        /// <param name="owner">当前会话对象</param>
        /// <param name="job">本地任务对象</param>
        /// <param name="time">指定的时间，为0则获取下一次的时间</param>
        /// <returns>任务内容</returns>
        Task<TJobContent> GetContentAsync<TJobContent>(IOwner owner, ITimerJob job, long time = 0) where TJobContent : Torlador.Melbetro.Job.IJobContent;
    }
}
