using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Core.Extensions;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Job.Entities;
using System.Collections.Concurrent;

namespace Torlador.Melbetro.Job.Services
{
    /// <summary>
    /// Job Manager,所有Job任务的维护动态管理（"线程"池化）
    /// </summary>
    public class TimerJobExecutorService : BaseService, ITimerJobExecutorService, ITimerJobActionService
    {
        /// <summary>
        /// Static, so every instance shares one map from job key to running provider; a key present
        /// here means that job is loaded on this host. Timer callbacks, the queue worker and manual
        /// calls reach it from several threads, so it is a concurrent one.
        /// </summary>
        private static IDictionary<string, ITimerProvider> jobProviderContainer = new ConcurrentDictionary<string, ITimerProvider>();

        IJobHostAdapterService _adapterService;
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;
       

        /// <summary>
        /// Only a snapshot, because producers may enqueue while the executor worker reads this.
        /// </summary>
        public bool IsEmpty => _queue.Count == 0;

        private ConcurrentQueue<JobAction> _queue = new ConcurrentQueue<JobAction>();
        /// <summary>
        /// Cancelled whenever an action is queued, which wakes the executor worker out of its long
        /// delay.
        /// </summary>
        CancellationTokenSource cancellationToken = new CancellationTokenSource();   

        public TimerJobExecutorService(IJobHostAdapterService adapterService) : base(false)
        {
            _adapterService = adapterService;
        }




        /// <summary>
        /// 手动执行任务
        /// </summary>
        /// <param name="key"></param>
        public object ExecuteJob(string key)
        {
            //加载
            var host = GetService<ITimerHostService>();
            if (!host.IsRegisterHost)
            {
                throw new Exception("必须先引用Register注册该主机。");
            }

            // A job that is not loaded yet is force-loaded, so a manual run works outside its load
            // window; without an immediate start, as Execute below is its one run.
            if (!jobProviderContainer.ContainsKey(key))
            {
                LoadJob(key, true, false);
            }

            object data = null;

            // Checked again because LoadJob can return without adding a provider (disabled,
            // expired, other host, no driver); in that case null is returned.
            if (jobProviderContainer.ContainsKey(key))
            {
                data = jobProviderContainer[key].Execute();//该默认为手动执行
            }

            return data;
        }

        #region 按计划自动载入内存中执行
        /// <summary>
        /// 加载任务计划到当前执行主机，Job将放入该主机的守护队列中进行定时执行。该方法是实时加载
        /// </summary>
        /// <param name="key">任务唯一key</param>
        /// <param name="force">是否强制更新</param>
        /// <param name="runAtOnce">立即执行定时器</param>
        public void LoadJob(string key, bool force, bool runAtOnce)
        {
            var host = GetService<ITimerHostService>();

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            if (!host.IsRegisterHost)
            {
                throw new Exception("必须先引用Register注册该主机。");
            }

            var job = _adapterService.GetJob(host.HostKey, key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }

            if (job.Disabled)
            {
                _adapterService.AddJobLog(job, "Job被禁用，加载失败。");
                return;
            }
            // EndTime of zero or less means no end; otherwise both values are millisecond
            // timestamps compared directly.
            if (job.EndTime > 0 && job.EndTime < DateTime.Now.ToLongTimeStamp())
            {
                _adapterService.SendJobNotice(job.Key, JobClientNoticeType.WorkerClosed, "任务已失效");
                return;
            }
            // Jobs assigned to another host are ignored here without any notice.
            if (job.RunHostId == host.HostKey)//应当加载在该主机上执行
            {
                if (force)
                {
                    LoadJob(job, runAtOnce);
                }
                else
                {
                    var current = DateTime.Now.ToLongTimeStamp();
                    // Load window is the load interval plus ten seconds, in milliseconds. Example:
                    // interval 300 s gives 310000 ms, so a job due within 310 s is loaded now and
                    // one due later waits for a following loader pass.
                    if (host.GetNextTime(current, job) - current < 1000 * host.IntervalForLoadJob + 1000 * 10)
                    {
                        LoadJob(job, runAtOnce);
                    }
                }
            }
        }
        /// <summary>
        /// 手动或内部事件强制卸载程序，Job将在【执行完成后】被Unload,无任何浪费的执行
        /// </summary>
        /// <param name="key"></param>
        /// <param name="reason"></param>
        public void UnloadJob(string key, string reason)
        {
            var host = GetService<ITimerHostService>();

            if (!host.IsRegisterHost)
            {
                throw new Exception("必须先引用Register注册该主机。");
            }

            var job = _adapterService.GetJob(host.HostKey, key);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }

            UnloadJob(job, reason);
        }


        /// <summary>
        /// 加载任务计划到当前执行主机，Job将放入该主机的守护队列中进行定时执行。该方法是实时加载
        /// </summary>
        /// <param name="job">job任务</param>
        /// <param name="runAtOnce">立即执行定时器</param>
        protected void LoadJob(ITimerJob job, bool runAtOnce)
        {
            var host = GetService<ITimerHostService>();
            if (!host.IsRegisterHost)
            {
                throw new Exception("必须先引用Register注册该主机。");
            }

            #region Job源校验
            if (job == null)
            {
                throw new ArgumentNullException("job", "参数job不允许为null。");
            }

            // The provider is resolved before the disabled and loaded checks, so a job with no
            // registered driver is only logged and never unloaded here.
            var jobProvider = host.GetTimerProvider(job);

            if (jobProvider == null)
            {
                _adapterService.AddJobLog(job, "任务(类型" + job.ContentType + ")未找到注册的驱动，无法加载。来自主机：" + host.HostKey);
                return;
            }

            if (job.Disabled)
            {
                if (jobProviderContainer.ContainsKey(job.Key))
                {
                    UnloadJob(job, "Job已禁用。");
                }
                return;
            }
            #endregion

            // Already loaded: Unload status tears it down, Wating restarts the existing timer, and
            // any other status leaves it alone.
            if (jobProviderContainer.ContainsKey(job.Key))
            {
                JobLifeStatus status = job.Status;
                if (status == JobLifeStatus.Unload)
                {
                    UnloadJob(job, "任务已关闭。");
                }
                if (status == JobLifeStatus.Wating)
                {
                    //已加载 , 是强制更新操作
                    jobProviderContainer[job.Key].Start(runAtOnce);
                }
                return;
            }

            if (job.EndTime > 0 && job.EndTime < DateTime.Now.ToLongTimeStamp())
            {
                _adapterService.AddJobLog(job, $"Job已过期（{job.StartTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss")}-{job.EndTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss")}），无法加载。");
                return;
            }
            if (job.RunHostId != host.HostKey)
            {
                _adapterService.SendJobNotice(job.Key, JobClientNoticeType.HostTransfered, "任务不属于该主机");
                return;
            }

            // The result is discarded; only the side effect of the call is relied on.
            GetInternalIp(false);

            #region 加载provider
            // Handlers capture this job object, so status changes made in them are seen by later
            // UnloadJob calls on the same instance.
            jobProvider.OnBeforeRun += (sender, e) =>
            {
                var provider = (ITimerProvider)sender;
                job.Status = JobLifeStatus.Running;
                _adapterService.SendJobNotice(provider.Key, JobClientNoticeType.WorkerRun, "计划内(手动/定时)执行");
            };
            jobProvider.OnAfterRun += (sender, rs) =>
            {
                var provider = (ITimerProvider)sender;
                LogDebug(ResultCode.DebugInfo, "任务(" + provider.Title + ")已执行:" + (rs.Success ? "成功" : "失败"));
                if (rs.Success)
                {
                    _adapterService.SendJobNotice(job.Key, JobClientNoticeType.WorkerComplete, rs.Message + rs.Data?.ToString());
                }
                else
                {
                    _adapterService.SendJobNotice(job.Key, JobClientNoticeType.WorkerError, rs.Message + rs.Data?.ToString());
                }


                var currentStamp = DateTime.Now.ToLongTimeStamp();
                var job_next_time_stamp = host.GetNextTime(currentStamp, job);
                // A next time not after now means the schedule is used up, and the job is
                // unloaded.
                if (job_next_time_stamp > currentStamp)
                {
                    var interval = job_next_time_stamp - currentStamp;
                    // Interval is in milliseconds. If the next run lies beyond one load interval
                    // the timer is stopped and the job waits for a later loader pass to load it
                    // again; otherwise the timer keeps running.
                    if (interval > host.IntervalForLoadJob * 1000)
                    {
                        job.Status = JobLifeStatus.Wating;
                        // TimeSpan ticks are 100 ns, so milliseconds times 10000 gives ticks; 5000
                        // ms becomes 50000000 ticks, which is 5 seconds.
                        _adapterService.SendJobNotice(job.Key, JobClientNoticeType.WorkerTimerLeave, "本次计划执行完,距下次执行还剩：" + new TimeSpan(interval * 10000).GetSpanDisplay(true));
                        provider.Stop("Job本次计划执行完,进入休眠等待。");//关闭计时器，但不关闭provider;
                    }
                    else
                    {
                        provider.AddJobLog("本次计划执行完，距下次执行还剩:" + new TimeSpan(interval * 10000).GetSpanDisplay(true));
                    }
                }
                else
                {
                    //所有计划执行完，卸载job
                    // the run is over: it is no longer Running, which UnloadJob would refuse
                    job.Status = JobLifeStatus.Executed;
                    UnloadJob(job, "所有计划执行完。");
                    // Status is set to Unload after the call, because UnloadJob returns early when
                    // the status is already Unload.
                    job.Status = JobLifeStatus.Unload;
                    _adapterService.SendJobNotice(job.Key, JobClientNoticeType.WorkerClosed, "所有计划执行完");
                }
            };
            jobProvider.OnAfterClosed += (sender, e) =>
            {
                var provider = (ITimerProvider)sender;
                // A close while the job runs is refused, so a running execution is never cut off
                // by unloading.
                if (job.Status.ConvertTo(JobLifeStatus.None) == JobLifeStatus.Running)
                {
                    provider.AddJobLog("任务卸载失败：任务正在执行，不可卸载");
                    return;//卸载不成功
                }

                UnloadJob(job, "定时器已关闭。");
            };
            #endregion

            job.Status = JobLifeStatus.Loaded;
            _adapterService.SendJobNotice(job.Key, JobClientNoticeType.HostLoad, "执行主机加载");

            // Registered under the provider's key, while every lookup uses job.Key; the two must
            // match or the job cannot be found or unloaded later.
            jobProviderContainer.Add(jobProvider.Key, jobProvider);
            // Added to the map before Start, so a run fired at once by runAtOnce already finds the
            // job loaded.
            jobProvider.Start(runAtOnce);
        }
        /// <summary>
        /// 手动或内部事件强制卸载程序，Job将在【执行完成后】被Unload,无任何浪费的执行
        /// </summary>
        /// <param name="job">job任务</param>
        protected void UnloadJob(ITimerJob job, string reason)
        {
            var host = GetService<ITimerHostService>();

            if (!host.IsRegisterHost)
            {
                throw new Exception("必须先引用Register注册该主机。");
            }

            #region Job源校验
            if (job == null)
            {
                throw new ArgumentNullException("job", "参数job不允许为null。");
            }
            #endregion

            // Returns early on Unload, which also stops re-entry when Close fires OnAfterClosed
            // and that handler calls back into this method.
            if (job.Status.ConvertTo(JobLifeStatus.None) == JobLifeStatus.Unload)
            {
                return;
            }

            // For a job now owned by another host only a notice is sent; the local provider is
            // left in the map.
            if (job.RunHostId != host.HostKey)
            {
                _adapterService.SendJobNotice(job.Key, JobClientNoticeType.HostActiveUnload, "主机主动卸载");
                return;
            }

            var log = "";
            var status = job.Status.ConvertTo(JobLifeStatus.None);
            switch (status)
            {
                case JobLifeStatus.Created:
                case JobLifeStatus.Executed:
                case JobLifeStatus.Unload:
                    break;
                default:
                    // Only Wating or disabled jobs may be unloaded from other states; a Running or
                    // Loaded job that is enabled is refused and logged.
                    if (status != JobLifeStatus.Wating && !job.Disabled)
                    {
                        log = "卸载Job失败：Job状态为【" + job.Status.ToString() + "】，禁用标志为【" + (job.Disabled ? "是" : "否") + "】，不允许卸载。主机(" + host.HostKey + ")--" + reason;
                        _adapterService.AddJobLog(job, log);
                        return;
                    }
                    break;
            }

            // Status is set before Close, so the close handler's Running check passes and its
            // re-entrant call does nothing.
            job.Status = JobLifeStatus.Unloaded;
            _adapterService.SendJobNotice(job.Key, JobClientNoticeType.HostPassiveUnload, "主机主动卸载");
            if (jobProviderContainer.ContainsKey(job.Key))
            {
                var provider = jobProviderContainer[job.Key];
                // Close, then removal from the map, then Dispose; removing first would leave the
                // close handler unable to find the provider.
                provider.Close("Job任务已卸载，关闭驱动。");
                jobProviderContainer.Remove(job.Key);
                provider.Dispose();
            }

            log = "Job任务已卸载：" + reason + "。主机(" + host.HostKey + ")";
            _adapterService.AddJobLog(job, log);
        }
        #endregion



        #region 任务队列
        /// <summary>
        /// 取得当前主机工作线程的取消令牌(意味着当前主机工作计划有变更）
        /// </summary>
        /// <param name="reset"></param>
        /// <returns></returns>
        public CancellationToken GetWaitingCancellationToken(bool reset)
        {
            // A new source is made only after the old one was cancelled, since a cancelled source
            // cannot be reused.
            if (reset && cancellationToken.IsCancellationRequested)
            {
                //决定重置Token
                cancellationToken = new CancellationTokenSource();
            }
            return cancellationToken.Token;
        }
        /// <summary>
        /// 将任务加入执行队列
        /// </summary>
        /// <param name="jobKey">任务ID</param>
        /// <param name="action">加载或移除</param>
        public void PutJobToQueue(string jobKey, JobActionType action, string description)
        {
            var host = GetService<ITimerHostService>();
            if (string.IsNullOrEmpty(jobKey))
            {
                throw new ArgumentNullException("jobKey");
            }
            if (!host.IsRegisterHost)
            {
                throw new Exception("必须先引用Register注册该主机。");
            }

            var job = _adapterService.GetJob(host.HostKey, jobKey);
            if (job == null)
            {
                throw new Exception("指定的Job任务(" + jobKey + ")不存在。");
            }

            _queue.Enqueue(new JobAction(job, action, description));

            // Enqueue first, then cancel, so the woken worker always finds the action in the
            // queue.
            cancellationToken.Cancel();
        }

        /// <summary>
        /// 将任务加入执行队列
        /// </summary>
        /// <param name="job"></param>
        /// <param name="action"></param>
        /// <param name="description"></param>
        public void PutJobToQueue(ITimerJob job, JobActionType action, string description)
        {
            _queue.Enqueue(new JobAction(job, action, description));

            cancellationToken.Cancel();
        }
        /// <summary>
        /// 执行所有，执行完成清空,无返回值
        /// </summary>
        public void ExecuteAll()
        {
            // New actions queued while this loop runs are handled in the same pass.
            while (_queue.Count > 0)
            {
                JobAction jobAction = null;
                if (_queue.TryDequeue(out jobAction))
                {
                    switch (jobAction.Action)
                    {
                        case JobActionType.Execute:
                            ExecuteJob(jobAction.Job.Key);
                            break;
                        case JobActionType.Load:
                            // Queued loads never force the timer to start at once.
                            LoadJob(jobAction.Job, false);
                            break;
                        case JobActionType.Unload:
                            UnloadJob(jobAction.Job, jobAction.Descripiton);
                            break;
                    }
                }
            }
        }
        #endregion


        #region Override
        public override object GetMonitorInfo()
        {
            throw new NotImplementedException();
        } 
        #endregion
    }
}
