using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 作业服务客户端定义
    /// </summary>
    public interface IJobSDKClientService : IService
    {
        /// <summary>
        /// 注册HOST
        /// </summary>
        /// <param name="hostKey"></param>
        /// <returns></returns>
        Task<ITimerHost> HostRegister(string hostKey);
        /// <summary>
        /// 注册计划任务
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="job"></param>
        /// <returns></returns>
        Task<ITimerJob> HostJobsRegister(string hostKey, ITimerJob job);
        /// <summary>
        /// 获取指定的job
        /// </summary>
        /// <param name="hostId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<ITimerJob> GetJob(string hostId, string key);
        /// <summary>
        /// 获取计划任务列表
        /// </summary>
        /// <param name="hostId"></param>
        /// <param name="span"></param>
        /// <returns></returns>
        Task<ITimerJob[]> GetJobList(string hostId, int span = 0);
        /// <summary>
        /// 发送任务异常通知
        /// </summary>
        /// <param name="key"></param>
        /// <param name="message"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        Task<ITimerJob> SendJobNotice(string key, string message, string text);
        /// <summary>
        /// 记录任务日志
        /// </summary>
        /// <param name="key"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        Task AddJobLog(string key, string logMsg);
        /// <summary>
        /// 记录作业状态日志
        /// </summary>
        /// <param name="key"></param>
        /// <param name="logMsg"></param>
        /// <param name="timerStatus"></param>
        /// <returns></returns>
        Task AddTimerLog(string key, string logMsg, string timerStatus);
        /// <summary>
        /// 记录HOST状态日志
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="level"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        Task AddHostLog(string hostKey, string level, string logMsg);
    }
}
