/*
 * Client contract for a job host: registering a host by key, registering, listing and fetching its
 * timer jobs and job content, sending job notices, and writing job, timer and host logs. NewJob is
 * the only synchronous member; it builds an ITimerJob from typed IJobContent, a schedule, and the
 * originating app and IP. A new job defaults to not manually enabled and to the IsolatedProcess
 * host type. GetJobListAsync takes a span that defaults to 0.
 */
using Torlador.Melbetro.Client;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.WebApi.Core;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS
{
    public interface IJobHostSDKClientService : IService
    {
        /// <summary>
        /// HostRegister
        /// </summary>
        Task<ITimerHost> HostRegisterAsync(string hostKey);

        /// <summary>
        /// JobsRegister
        /// </summary>
        Task<ITimerJob> HostJobsRegisterAsync(string hostKey, ITimerJob job);

        /// <summary>
        /// GetJobs
        /// </summary>
        Task<ITimerJob[]> GetJobListAsync(string hostKey, int span = 0);

        /// <summary>
        /// GetJob
        /// </summary>
        Task<ITimerJob> GetJobAsync(string hostKey, string key);

        /// <summary>
        /// GetJobContent
        /// </summary>
        Task<string> GetJobContentAsync(string hostKey, string key);

        /// <summary>
        /// SendJobNotice
        /// </summary>
        Task<ITimerJob> SendJobNoticeAsync(string key, string message, string text);

        /// <summary>
        /// NewJob
        /// </summary>
        ITimerJob NewJob<T>(string key, string title, string group, T content, ITimerSchedule schedule, IRequestClientApp fromUnApp, string fromIp, bool manualEnabled = false, RunHostType hostType = RunHostType.IsolatedProcess) where T : IJobContent;

        /// <summary>
        /// AddJobLog
        /// </summary>
        Task AddJobLogAsync(string key, string logMsg);

        /// <summary>
        /// AddTimerLog
        /// </summary>
        Task AddTimerLogAsync(string key, string logMsg, string timerStatus);

        /// <summary>
        /// AddHostLog
        /// </summary>
        Task AddHostLogAsync(string hostKey, string level, string logMsg);
    }
}
