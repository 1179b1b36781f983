using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务服务器对接任务服务端适配器服务类
    /// </summary>
    public interface IJobHostAdapterService : IService
    {
        /// <summary>
        /// 主机标识
        /// </summary>
        string HostKey { get; }
        /// <summary>
        /// 主机注册
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        Task<ITimerHost> HostRegister(IOwner owner);
        /// <summary>
        /// 批量添加任务
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="jobList"></param>
        /// <returns></returns>
        Task HostJobsRegister(IOwner owner, params ITimerJob[] jobList);
        /// <summary>
        /// 获取远程任务调度列表
        /// </summary>
        /// <param name="owner"></param>
        Task<ITimerJob[]> GetRemoteJobs(IOwner owner);
        /// <summary>
        /// 发送任务执行动作的通知
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="key"></param>
        /// <param name="action"></param>
        /// <param name="text">文本</param>
        Task SendJobNotice(IOwner owner, string key, JobClientNoticeType action, string text);
        /// <summary>
        /// 获取任务配置
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<ITimerJob> GetJob(IOwner owner, string key);
        /// <summary>
        /// 获取任务内容
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<TJobContent> GetJobContent<TJobContent>(IOwner owner, string key) where TJobContent : IJobContent;
        /// <summary>
        /// 添加任务日志
        /// </summary>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        Task AddJobLog(IJob job, string logMsg);
        /// <summary>
        /// timerStatus is a free string rather than TimerStatus, so callers must agree on the text
        /// it holds.
        /// </summary>
        Task AddTimerLog(IJob job, string logMsg, string timerStatus);
        /// <summary>
        /// 添加主机运行日志
        /// </summary>
        /// <param name="level"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        Task AddHostLog(LogLevel level, string logMsg);

    }
}
