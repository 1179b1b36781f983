using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.ORM;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 作业计划调度系统客户端服务
    /// </summary>
    public interface IJobSDKClientService : IService
    {
        /// <summary>
        /// 注册主机
        /// </summary>
        /// <param name="hostKey"></param>
        /// <returns></returns>
        Task<ITimerHost> HostRegisterAsync(string hostKey);

        /// <summary>
        /// 主机注册作业
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        Task<ITimerJob> HostJobsRegisterAsync(string hostKey, ITimerJob job);

        /// <summary>
        /// 获取作业信息
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<ITimerJob?> GetJobAsync(string hostKey, string key);

        /// <summary>
        /// 获取作业内容
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        Task<string?> GetJobContentAsync(string hostKey, string key);

        /// <summary>
        /// 获取指定时间间隔内的作业列表
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="span"></param>
        /// <returns></returns>
        Task<ITimerJob[]> GetJobListAsync(string hostKey, int span = 0);


        /// <summary>
        /// 发送作业通知
        /// </summary>
        /// <param name="key"></param>
        /// <param name="message"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        Task<ITimerJob?> SendJobNoticeAsync(string key, string message, string text);

        /// <summary>
        /// 写入作业日志
        /// </summary>
        /// <param name="key"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        Task AddJobLogAsync(string key, string logMsg);

        /// <summary>
        /// 写入定时器日志
        /// </summary>
        /// <param name="key"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        Task AddTimerLogAsync(string key, string logMsg, string timerStatus);


        /// <summary>
        /// 写入主机日志
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="level"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        Task AddHostLogAsync(string hostKey, string level, string logMsg);
    }
}
