/*
 * Contract for creating timer jobs on behalf of a client app.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.SAAS;

namespace Torlador.PelroLix.SDKServices
{
    public interface IJobSDKMerchClientService : IService
    {
        /// <summary>
        /// Content must implement IJobContent; jobs default to not manually enabled and to
        /// RunHostType.Any.
        /// </summary>
        ITimerJob NewJob<T>(
                          string key, string title, string group, T content, ITimerSchedule schedule,
                          IClientApp fromUnApp, string fromIp, bool manualEnabled = false, RunHostType hostType = RunHostType.Any) where T : IJobContent;
    }
}
