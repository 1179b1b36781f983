using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 任务调度SDK服务
    /// </summary>
    public interface IJobSDKService : IService
    {
        /// <summary>
        /// 创建定时任务
        /// </summary>
        /// <param name="key"></param>
        /// <param name="title"></param>
        /// <param name="group"></param>
        /// <param name="content"></param>
        /// <param name="schedule"></param>
        /// <param name="fromUnApp"></param>
        /// <param name="fromIp"></param>
        /// <param name="manualEnabled"></param>
        /// <param name="hostType"></param>
        /// <returns></returns>
        IJob NewTimerJob<T>(string key, string title, string group, T content, ITimerSchedule schedule, IUnionApp fromUnApp, string fromIp, bool manualEnabled = false, RunHostType hostType = RunHostType.SINGLE) where T : IJobContent;
    }
}
