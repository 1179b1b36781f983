// Stands in for the SDK's job client (023 JobSDKClientService calls it by name): host and job registration, the host's
// jobs and their content, and the notices and logs of the jobs, on the platform's job server.
using System.Threading.Tasks;
using Torlador.Melbetro.Client;

namespace Torlador.SDK.Job
{
    public class Client : BaseClient
    {
        public Task<TimerHost> HostRegister(string hostKey) => CallAsync<TimerHost>("job/host/register", new { hostKey });
        public Task<TimerJob> HostJobsRegister(string hostKey, TimerJob job) => CallAsync<TimerJob>("job/host/jobs", new { hostKey, job });
        public Task<TimerJob> GetJob(string hostId, string key) => CallAsync<TimerJob>("job/get", new { hostId, key });
        public Task<string> GetJobContent(string hostId, string key) => CallAsync<string>("job/content", new { hostId, key });
        public Task<TimerJob[]> GetJobList(string hostId, int span) => CallAsync<TimerJob[]>("job/list", new { hostId, span });
        public Task<TimerJob> SendJobNotice(string key, string message, string text) => CallAsync<TimerJob>("job/notice", new { key, message, text });
        public Task<bool> AddJobLog(string key, string logMsg) => CallAsync<bool>("job/log", new { type = "job", key, logMsg });
        public Task<bool> AddTimerLog(string key, string logMsg, string timerStatus) => CallAsync<bool>("job/log", new { type = "timer", key, logMsg, timerStatus });
        public Task<bool> AddHostLog(string hostKey, string level, string logMsg) => CallAsync<bool>("job/log", new { type = "host", key = hostKey, level, logMsg });
    }
}
