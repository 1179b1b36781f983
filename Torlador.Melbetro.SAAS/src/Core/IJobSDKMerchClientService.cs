using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 作业服务客户端定义
    /// </summary>
    public interface IJobSDKMerchClientService : IService
    {
        /// <summary>
        /// 初始化一个新的计划任务
        /// </summary>
        /// <typeparam name="T"></typeparam>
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
        ITimerJob NewJob<T>(string key, string title, string group, T content, ITimerSchedule schedule,
                            IUnionApp fromUnApp, string fromIp, bool manualEnabled = false, RunHostType hostType = RunHostType.Merch) where T : IJobContent;
    }
}
