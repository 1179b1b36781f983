/*
 * Acts as a job host proxy that runs away from the real job host: every IJobHostAdapterService
 * call is forwarded to the job SDK client service, tagged with the host key given at construction.
 * The SDK client is resolved once in the constructor and reused by all methods. AddJobLog,
 * AddTimerLog and AddHostLog send only while HostedApp reports it is registered, and otherwise
 * return without doing anything. The owner parameters are not passed on to the SDK.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;

namespace Torlador.Melbetro.SAAS.Hosts
{
    /// <summary>
    /// 远程任务托管主机的客户端代理，该服务不是在任务主机上，而是在任务主机的远程，对任务的所有交互操作都是通过接口调用来完成。
    /// </summary>
    public class JobHostAdapterBySDKService : BaseService, IJobHostAdapterService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
        private IJobSDKClientService _client;

        public JobHostAdapterBySDKService(string hostKey) : base(false)
        {
            HostKey = hostKey;
            _client = GetService<IJobSDKClientService>();
        }

        public string HostKey { get; private set; } = "";
        public override IMonitorInfo GetMonitorInfo() => null;

        /// <summary>
        /// 任务主机注册
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public async Task<ITimerHost> HostRegister(IOwner owner)
        {
            return await _client.HostRegisterAsync(HostKey);
        }

        /// <summary>
        /// 任务注册
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="jobList"></param>
        /// <returns></returns>
        public async Task HostJobsRegister(IOwner owner, params ITimerJob[] jobList)
        {
            // Registers jobs one at a time, awaiting each before the next. A null reply for one
            // job is written to that job's log and the loop carries on, so one failure does not
            // stop the rest. An empty jobList registers nothing.
            foreach (var job in jobList)
            {
                var result = await _client.HostJobsRegisterAsync(HostKey, job);
                if (result == null)
                {
                    await _client.AddJobLogAsync(job.JobKey, $"主机({HostKey})注册job失败");
                }
            }
        }

        /// <summary>
        /// 获取远程任务列表
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public async Task<ITimerJob[]> GetRemoteJobs(IOwner owner)
        {
            return await _client.GetJobListAsync(HostKey, 0);
        }

        /// <summary>
        /// notify exec the job right now
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="key"></param>
        /// <param name="messageType"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public async Task SendJobNotice(IOwner owner, string key, JobClientNoticeType messageType, string text)
        {
            // The notice type travels as its enum name, and only the job key identifies the job;
            // the host key is not sent.
            await _client.SendJobNoticeAsync(key, messageType.ToString(), text);
        }

        /// <summary>
        /// 获取指定任务信息
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<ITimerJob> GetJob(IOwner owner, string key)
        {
            return await _client.GetJobAsync(HostKey, key);
        }

        /// <summary>
        /// 根据任务编号获取任务的内容
        /// </summary>
        /// <typeparam name="TJobContent"></typeparam>
        /// <param name="owner"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<TJobContent> GetJobContent<TJobContent>(IOwner owner, string key) where TJobContent : IJobContent
        {
            var serializedJobContent = await _client.GetJobContentAsync(HostKey, key);
            // A null or empty reply yields default(TJobContent), which is null when TJobContent is
            // a class; otherwise the JSON is deserialized into TJobContent.
            if (!string.IsNullOrEmpty(serializedJobContent))
            {
                return Helpers.JsonHelper.FormatJsonString<TJobContent>(serializedJobContent);
            }
            return default;
        }

        /// <summary>
        /// 添加job日志
        /// </summary>
        /// <param name="job"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        public async Task AddJobLog(IJob job, string logMsg)
        {
            // While HostedApp is not registered, the log line is dropped rather than queued, so
            // lines written before registration are lost.
            if (HostedApp.Instance.IsRegister)
            {
                await _client.AddJobLogAsync(job.JobKey, logMsg);
            }
        }

        /// <summary>
        /// 定时任务日志回调
        /// </summary>
        /// <param name="job"></param>
        /// <param name="logMsg"></param>
        /// <param name="timerStatus"></param>
        /// <returns></returns>
        public async Task AddTimerLog(IJob job, string logMsg, string timerStatus)
        {
            if (HostedApp.Instance.IsRegister)
            {
                await _client.AddTimerLogAsync(job.JobKey, logMsg, timerStatus);
            }
        }

        /// <summary>
        /// 任务主机日志回调
        /// </summary>
        /// <param name="level"></param>
        /// <param name="logMsg"></param>
        /// <returns></returns>
        public async Task AddHostLog(Log.LogLevel level, string logMsg)
        {
            if (HostedApp.Instance.IsRegister)
            {
                // The level is sent as the name returned by its ToString().
                await _client.AddHostLogAsync(this.HostKey, level.ToString(), logMsg);
            }
        }
    }
}
