using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务提供者接口
    /// </summary>
    public interface IJobWorker
    {
        /// <summary>
        /// 任务执行驱动类型
        /// </summary>
        public Type ProviderType { get; }
        /// <summary>
        /// 获取任务所关联的数据内容实体的新对象
        /// </summary>
        /// <param name="time">指定的时间，为0则获取下一次的时间</param>
        /// <returns></returns>
        Task<IJobContent> GetJobContentAsync(IOwner owner, long time = 0);
        /// <summary>
        /// 获取任务配置，任务配置的创建类型必为干工作驱动类型
        /// return null 不生成任务
        /// </summary>
        /// <returns></returns>
        ITimerJob GetTimerJob();
        /// <summary>
        /// 获取任务调度计划
        /// 任务调度计划类型必须与任务配置的任务生成类型一致
        /// </summary>
        /// <returns></returns>
        ITimerSchedule GetSchedule();
    }
}
