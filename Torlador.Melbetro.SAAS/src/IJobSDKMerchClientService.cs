using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.SAAS.UnionApp;


namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 商户内部定时器，用于跨POD进行调度
    /// </summary>
    public interface IJobSDKMerchClientService : IService
    {
        /// <summary>
        /// 创建作业
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="title"></param>
        /// <param name="group"></param>
        /// <param name="content"></param>
        /// <param name="schedule"></param>
        /// <param name="fromUnApp"></param>
        /// <param name="fromIp"></param>
        /// <returns></returns>
        ITimerJob NewJob<T>(string key, string title, string group,
            T content, ITimerSchedule schedule, IUnionApp fromUnApp, string fromIp,
            bool manualEnabled= false, RunHostType hostType=RunHostType.Merch) where T : IJobContent;
    }
}
