using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{

    /// <summary>
    /// 任务调度实例通知服务
    /// </summary>
    public interface IJobLifeService : IBizService
    {
        /// <summary>
        /// 设置任务为已载入状态
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="jobKey"></param>
        /// <param name="reason"></param>
        /// <param name="clientId"></param>
        /// <param name="fromIp"></param>
        void SetLoaded(IOwner owner, string jobKey, string reason, string clientId, string fromIp);
        /// <summary>
        /// 设置任务为已卸载状态
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="jobKey"></param>
        /// <param name="reason"></param>
        /// <param name="clientId"></param>
        /// <param name="fromIp"></param>
        void SetUnloaded(IOwner owner, string jobKey, string reason, string clientId, string fromIp);
        /// <summary>
        /// 设置任务为正在执行状态
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="jobKey"></param>
        /// <param name="reason"></param>
        /// <param name="clientId"></param>
        /// <param name="fromIp"></param>
        void SetRunning(IOwner owner, string jobKey, string reason, string clientId, string fromIp);

        /// <summary>
        /// 设置任务执行结果为失败
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="jobKey"></param>
        /// <param name="data"></param>
        /// <param name="clientId"></param>
        /// <param name="fromIp"></param>
        void SetRunFailure(IOwner owner, string jobKey, string data, string clientId, string fromIp);
        /// <summary>
        /// 设置任务执行结果为成功
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="jobKey"></param>
        /// <param name="data"></param>
        /// <param name="clientId"></param>
        /// <param name="fromIp"></param>
        void SetRunSuccess(IOwner owner, string jobKey, string data, string clientId, string fromIp);
        /// <summary>
        /// 设置任务为休眠
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="jobKey"></param>
        /// <param name="reason"></param>
        /// <param name="clientId"></param>
        /// <param name="fromIp"></param>
        void SetSleep(IOwner owner, string jobKey, string reason, string clientId, string fromIp);
        /// <summary>
        /// 设置任务已关闭
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="jobKey"></param>
        /// <param name="reason"></param>
        /// <param name="clientId"></param>
        /// <param name="fromIp"></param>
        void SetClosed(IOwner owner, string jobKey, string reason, string clientId, string fromIp);
        /// <summary>
        /// 获取下一次执行的时间
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        long GetNextTime(ITimerJob job);
        /// <summary>
        /// 获取指定时间后首次执行的时间
        /// </summary>
        /// <param name="job"></param>
        /// <param name="current">指定起始事时间，0则以当前时间为准</param>
        /// <returns></returns>
        long GetNextTime(ITimerJob job, long current);
    }
}
