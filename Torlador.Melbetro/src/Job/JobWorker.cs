/*
 * Base class for singleton job workers that read their title, disabled flag and schedule from a
 * JobWorkerAttribute on the concrete class. The constructor reads the attribute once, then builds
 * a TimerJob<TJobContent> that points back at the worker. That job records the host, the type
 * names and the schedule, with the schedule lists turned into comma-separated strings. When
 * content is needed, the explicit IJobWorker method passes the worker's own job to
 * GetJobContentAsync. That method fetches the content from an IJobContentFeedingService in the
 * services container.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Job
{
    using Exception = System.Exception;
    /// <summary>
    /// 作业工人
    /// </summary>
    /// <typeparam name="TProvider"></typeparam>
    /// <typeparam name="TJobContent"></typeparam>
    public abstract class JobWorker<TProvider, TJobContent> : BaseService, IJobWorker where TProvider : BaseTimerProvider<TJobContent>, new()
                                                                                      where TJobContent : IJobContent, new()
    {
        /// <summary>
        /// 生命周期域
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;
        /// <summary>
        /// 作业提供器类型
        /// </summary>
        public Type ProviderType { get; private set; }
        /// <summary>
        /// 计划
        /// </summary>
        public ITimerSchedule Schedule { get; private set; }
        /// <summary>
        /// 作业
        /// </summary>
        public ITimerJob Job { get; private set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; private set; }
        /// <summary>
        /// 是否禁用
        /// </summary>
        public bool Disabled { get; private set; }
        /// <summary>
        /// 构造
        /// </summary>
        public JobWorker() : base(false)
        {
            ProviderType = typeof(TProvider);
            // GetType() returns the concrete subclass, so the attribute is looked up on the class
            // actually being built, not on JobWorker.
            var attr = GetType().GetCustomAttribute<JobWorkerAttribute>();
            if (attr == null)
            {
                // A worker class without the attribute cannot be built at all, because
                // construction ends with this exception.
                throw new Exception("类" + GetType().FullName + "未设置TimerScheduleAttribute特性");
            }

            // Schedule, Title and Disabled must be set before the job is built, because
            // GetTimerJob copies all three into the new job.
            Schedule = attr.GetTimerSchedule();
            Title = attr.Title;
            Disabled = attr.Disabled;
            // Job is still null here, so GetTimerJob builds a new job instead of returning a
            // cached one. A subclass override of GetTimerJob would run before the subclass
            // constructor body.
            Job = GetTimerJob()!;
        }
        /// <summary>
        /// 获取计划实现
        /// </summary>
        /// <returns></returns>
        public ITimerSchedule GetSchedule()
        {
            return Schedule;
        }
        /// <summary>
        /// 获取作业内容
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="job"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public virtual async Task<TJobContent> GetJobContentAsync(IOwner owner, ITimerJob job, long time = 0)
        {
            // The content stays at its default when no feeding service is registered or when the
            // fetch throws, so callers must handle a default or null result.
            TJobContent content = default!;
            try
            {
                if (content == null)
                {
                    // The feeding service is looked up again on every call, not kept from an
                    // earlier call.
                    var contentFeedingService = ServicesContainer.GetService<IJobContentFeedingService>();
                    if (contentFeedingService != null)
                    {
                        content = await contentFeedingService.GetContentAsync<TJobContent>(owner, job, time);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under JobContentFeedingError and not rethrown, so the caller
                // gets the default content instead of an exception.
                LogError(MetaCodes.JobContentFeedingError, ex.ToString());
            }
            return content;
        }
        /// <summary>
        /// 获取作业计划实例
        /// </summary>
        /// <returns></returns>
        public virtual ITimerJob GetTimerJob()
        {
            // After construction this returns the job built in the constructor, so every caller
            // shares one job instance and its mutable state.
            if (Job != null)
            {
                return Job;
            }

            var hostKey = SysMonitor.GetHostKey();
            var typeFullName = GetType().FullName!;
            // JobKey is the SHA-256 of the host key joined with the class full name, so a given
            // worker class and host key always produce the same key. RunHostIp takes the first
            // address from GetInternalIp(true). Each schedule list is joined with commas, and a
            // null list gives an empty string: Seconds {0, 30} becomes "0,30".
            var job = new TimerJob<TJobContent>(this)
            {
                JobKey = StringHelper.GetSHA256(hostKey + typeFullName),
                JobFrom = JobFromType.Local,
                Title = Title,
                IsHostFixed = true,
                RunHostId = hostKey,
                RunHostIp = SysMonitor.GetInternalIp(true)[0],
                RunHostType = RunHostType.ComputeServer,
                OwnerWorker = typeFullName,
                ProviderType = typeof(TProvider).FullName!,
                ContentType = typeof(TJobContent).FullName!,
                Disabled = Disabled,
                ManualEnabled = true,
                ScheduleType = Schedule.Type,
                Interval = Schedule.Interval,
                Second = string.Join(',', Schedule.Seconds?.Select(o => o.ToString()) ?? new string[] { }),
                Minute = string.Join(',', Schedule.Minutes?.Select(o => o.ToString()) ?? new string[] { }),
                Hour = string.Join(',', Schedule.Hours?.Select(o => o.ToString()) ?? new string[] { }),
                Day = string.Join(',', Schedule.Days?.Select(o => o.ToString()) ?? new string[] { }),
                Month = string.Join(',', Schedule.Months?.Select(o => o.ToString()) ?? new string[] { }),
                Year = string.Join(',', Schedule.Years?.Select(o => o.ToString()) ?? new string[] { }),
            };
            return job;
        }
        /// <summary>
        /// 获取作业内容
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        async Task<IJobContent> IJobWorker.GetJobContentAsync(IOwner owner, long time)
        {
            // The interface version always passes the worker's own Job. Its result can be returned
            // as IJobContent because of the TJobContent constraint.
            return await GetJobContentAsync(owner, Job, time);
        }
    }
}
