using System.Collections.Concurrent;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Core.Extensions;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Job.Entities;

namespace Torlador.Melbetro.Job.Services
{
    using Exception = System.Exception;
    /// <summary>
    /// Job执行器服务
    /// </summary>
    public class TimerJobActionExecutorService : BaseService, ITimerJobActionExecutorService, ITimerJobActionService
    {
        #region 属性、字段

        IJobHostAdapterService _adapterService = null;

        /// <summary>
        /// 服务生命周期（测试服务友好）
        /// </summary>
        public override ServiceLifeScope LifeScope
        {
            get
            {
                return ServiceLifeScope.Singleton;
            }
        }

        /// <summary>
        /// 任务队列是否为空
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return _queue.Count == 0;
            }
        }
        #endregion


        
        /// <summary>
        /// 所有Job执行任务驱动容器。
        /// </summary>
        private static IDictionary<string, ITimerProvider> jobProviderContainer = new ConcurrentDictionary<string, ITimerProvider>();

        private ConcurrentQueue<JobAction> _queue = new ConcurrentQueue<JobAction>();
        CancellationTokenSource cancellationToken = new CancellationTokenSource();

        /// <summary>
        /// 初始化TimerJobActionExecutorService实例
        /// </summary>
        /// <param name="adapterService">数据适配提供程序</param>
        public TimerJobActionExecutorService(IJobHostAdapterService adapterService)
            : base(false)
        {
            _adapterService = adapterService;
        }

        /// <summary>
        /// 手动执行一次Job
        /// </summary>
        /// <param name="key"></param>
        public object ExecuteJob(IOwner owner, string key)
        {
            var hostService = GetService<ITimerHostService>();

            // JOB不存在
            if (!jobProviderContainer.ContainsKey(key))
            {
                LoadJob(key, true, true);
            }

            // 返回值【如果驱动正处于休眠，或未处于运行状态，则返回NULL】
            object executeResult = null;

            if (jobProviderContainer.ContainsKey(key))
            {
                executeResult = jobProviderContainer[key].ExecuteAsync(owner);
            }

            return executeResult;
        }


        /// <summary>
        /// 加载远程Job任务
        /// </summary>
        /// <param name="key">任务编号</param>
        /// <param name="force">强制加载</param>
        /// <param name="runAtOnce">加载后立即执行</param>
        public async Task LoadJob(string key, bool force, bool runAtOnce)
        {
            var hostService = GetService<ITimerHostService>();

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (hostService.IsRegisterHost == false)
            {
                Console.WriteLine("客户端主机未注册。");
            }

            var job = await _adapterService.GetJob(null, key);

            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }

            ITimerJob timerJob = job as ITimerJob;

            if (timerJob.Disabled)
            {
                _adapterService.AddJobLog(timerJob, $"Job被禁用，加载失败。");
                return;
            }

            var schedule = job.GetSchedule();

            // 过期的任务要通知，与上传日志；
            if (schedule.EndTime > 0 && schedule.EndTime < DateTime.Now.ToLongTimeStamp())
            {
                _adapterService.SendJobNotice(null, timerJob.JobKey, JobClientNoticeType.Closed, "任务已失效");
                return;
            }

            // 判断要加载的任务，是否是当前主机的任务
            if (job.RunHostId == hostService.HostKey)
            {
                if (force)
                {
                    LoadJob(job, runAtOnce);
                }
                else
                {
                    var _now = DateTime.Now.ToLongTimeStamp();
                    if (hostService.GetNextTime(_now, schedule) - _now < 1000 * hostService.IntervalForLoadJob + 10000)
                    {
                        LoadJob(job, runAtOnce);
                    }
                }
            }
        }

        /// <summary>
        /// 卸载远程Job任务
        /// </summary>
        /// <param name="key">任务编号</param>
        public async Task UnloadJob(string key, string reason)
        {
            var hostService = GetService<ITimerHostService>();
            if (hostService.IsRegisterHost==false)
            {
                Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Debug】【用户操作】客户端主机未注册。");
            }

            var job = await _adapterService.GetJob(null, key);

            if (job == null)
            {
                throw new Exception("指定的Job任务(" + key + ")不存在。");
            }

            UnloadJob(job, reason);
        }

        #region ITimerProviderService成员
        /// <summary>
        /// 加载指定Job，并开始执行。
        /// </summary>
        /// <param name="timerJob">Job任务</param>
        protected void LoadJob(ITimerJob timerJob, bool runAtOnce)
        {
            var hostService = GetService<ITimerHostService>();

            if (hostService.IsRegisterHost == false)
            {
                Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Debug】【JobHost日志】客户端主机未注册。");
            }

            if (timerJob == null)
            {
                throw new ArgumentNullException("timerJob", "参数timerJob不允许为null。");
            }

            var job = timerJob;
            var timerProvider = hostService.GetTimerProvider(job, timerJob.GetSchedule());

            if (timerProvider == null)
            {
                _adapterService.AddJobLog(job, "任务(类型" + job.ContentType + ")未找到注册的驱动，无法加载。来自主机：" + hostService.HostKey);
                return;
            }

            if (job.Disabled)
            {
                if (jobProviderContainer.ContainsKey(job.JobKey))
                {
                    UnloadJob(timerJob, $"Job已禁用。");
                }
                return;
            }

            // 槽中有同名的，说明执行器还在运行
            if (jobProviderContainer.ContainsKey(job.JobKey))
            {
                var status = job.Status;
                // 端口术语：销毁端口
                if (status == JobLifeStatus.Closed)
                {
                    UnloadJob(timerJob, "任务已关闭。");
                }

                // 端口术语：刷新端口
                if (status == JobLifeStatus.Stop)
                {
                    jobProviderContainer[job.JobKey].StartAsync(runAtOnce);
                }
                return;
            }

            var schedule = timerJob.GetSchedule();

            if (schedule.EndTime > 0 && schedule.EndTime < DateTime.Now.ToLongTimeStamp())
            {
                _adapterService.AddJobLog(job, $"Job已过期（{ schedule.StartTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss")}-{ schedule.EndTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss")}），无法加载。");
                return;
            }

            if (timerJob.RunHostId != hostService.HostKey)
            {
                _adapterService.SendJobNotice(null, job.JobKey, JobClientNoticeType.Other, "任务不属于该主机");
                return;
            }

            GetInternalIp(false);

            #region 注册OnBeforeRun事件
            timerProvider.OnBeforeRun += (sender, e) =>
            {
                var provider = (ITimerProvider)sender;
                job.Status = JobLifeStatus.Running;
                _adapterService.SendJobNotice(null, provider.Key, JobClientNoticeType.Executing, "计划内(手动/定时)执行");
            };
            #endregion

            #region 注册OnAfterRun事件
            timerProvider.OnAfterRun += (sender, rs) =>
            {
                var provider = sender as ITimerProvider;
                LogDebug(ResultCode.DebugInfo, ($"任务({provider.Title})已执行:{(rs.Success ? "成功" : "失败")}"));
                if (rs.Success)
                {
                    // 执行成功：发送事件
                    _adapterService.SendJobNotice(null, job.JobKey, JobClientNoticeType.RunSuccess, "任务执行成功:" + rs.Message + $"{rs.Data}");
                }
                else
                {
                    // 执行失败：发送事件
                    _adapterService.SendJobNotice(null, job.JobKey, JobClientNoticeType.RunFailure, "任务执行失败：" + (rs.Message ?? "未知原因") + $"{rs.Data}");
                }

                //如果执行完所有的计划，则移除驱动程序
                //如果下个计划时间离现在超过IntervalForLoad，则卸载驱动程序并进入休眠，等待下次加载；否则正常执行下次计划
                var currentTime = DateTime.Now.ToLongTimeStamp();
                var nextTime = hostService.GetNextTime(currentTime, schedule);
                if (nextTime > currentTime)
                {
                    var t = nextTime - currentTime;
                    if (t > hostService.IntervalForLoadJob * 1000)
                    {
                        job.Status = JobLifeStatus.Stop;
                        _adapterService.SendJobNotice(null, job.JobKey, JobClientNoticeType.Sleeped, "本次计划执行完,距下次执行还剩：" + new TimeSpan(t * 10000).GetSpanDisplay(true));
                        provider.Stop("Job本次计划执行完,进入休眠等待。");
                    }
                    else
                    {
                        provider.AddJobLog($"本次计划执行完，距下次执行还剩:{new TimeSpan(t * 10000).GetSpanDisplay(true)}");
                    }
                }
                else
                {
                    // the run is over: it is no longer Running, which UnloadJob would refuse
                    job.Status = JobLifeStatus.Completed;
                    UnloadJob(timerJob, "所有计划执行完。");
                    job.Status = JobLifeStatus.Closed;
                    _adapterService.SendJobNotice(null, job.JobKey, JobClientNoticeType.Closed, "所有计划执行完");
                }
            };
            #endregion

            #region 注册OnAfterClosed事件
            timerProvider.OnAfterClosed += (sender, e) =>
            {
                var provider = sender as ITimerProvider;
                if (job.Status.ConvertTo<JobLifeStatus>(JobLifeStatus.Unknown) == JobLifeStatus.Running)
                {
                    provider.AddJobLog($"任务卸载失败：任务正在执行，不可卸载");
                    return;
                }

                UnloadJob(timerJob, "定时器已关闭。");
            };
            #endregion

            job.Status = JobLifeStatus.Ready; // 调度器成功加载，状态改为加载完成。
            _adapterService.SendJobNotice(null, job.JobKey, JobClientNoticeType.Load, $"执行主机加载");

            jobProviderContainer.Add(timerProvider.Key, timerProvider);
            timerProvider.StartAsync(runAtOnce);
        }

        /// <summary>
        /// 取消加载指定Job，如果有任务正在执行将首先停止。
        /// </summary>
        /// <param name="timerJob">Job任务</param>
		protected void UnloadJob(ITimerJob timerJob, string reason)
        {
            var hostService = GetService<ITimerHostService>();

            if (hostService.IsRegisterHost==false)
            {
                Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Debug】【用户操作】客户端主机未注册。");
            }

            if (timerJob == null)
            {
                throw new ArgumentNullException("timerJob", "参数job不允许为null。");
            }
            var job = timerJob;
            if (job.Status.ConvertTo<JobLifeStatus>(JobLifeStatus.Unknown) == JobLifeStatus.Closed)
            {
                return;
            }

            if (timerJob.RunHostId != hostService.HostKey)
            {
                _adapterService.SendJobNotice(null, job.JobKey, JobClientNoticeType.Unload, "主机主动卸载");
                return;
            }

            var status = job.Status.ConvertTo<JobLifeStatus>(JobLifeStatus.Unknown);
            var res = "";
            // 成功条件
            if (
                (status == JobLifeStatus.None)
                || (status == JobLifeStatus.Completed)
                || (status == JobLifeStatus.Closed)
                || (status == JobLifeStatus.Stop)
                || job.Disabled)
            {
                // 主动发起，移除JOB内存驱动
                job.Status = JobLifeStatus.Unloaded;  // 加载默认为否
                _adapterService.SendJobNotice(null, job.JobKey, JobClientNoticeType.Unloaded, $"主机主动卸载");

                if (jobProviderContainer.ContainsKey(job.JobKey))
                {
                    var worker = jobProviderContainer[job.JobKey];
                    worker.Close("Job任务已卸载，关闭驱动。");
                    jobProviderContainer.Remove(job.JobKey);
                    worker.Dispose();
                }
                res = $"Job任务已卸载：{reason}。主机({hostService.HostKey})";
                _adapterService.AddJobLog(job, res);
            }
            else
            {
                res = $"卸载Job失败：Job状态为【{job.Status.ToString()}】，禁用标志为【{(job.Disabled ? "是" : "否")}】，不允许卸载。主机({hostService.HostKey})--{reason}";
                _adapterService.AddJobLog(job, res);
            }
        }
        #endregion

        #region 异步下载配置服务、卸载任务等服务
        /// <summary>
        /// 从内存中的线程队列中获取任务——内存中已封装了基本Job信息
        /// </summary>
        /// <param name="reset"></param>
        /// <returns></returns>
        public CancellationToken GetWaitingCancellationToken(bool reset)
        {
            if (reset && cancellationToken.IsCancellationRequested)
            {
                cancellationToken = new CancellationTokenSource();
            }
            return cancellationToken.Token;
        }

        /// <summary>
        /// 向下载任务的内存队列中添加任务线程信息(已封装了基本Job信息)
        /// </summary>
        /// <param name="jobKey">Job任务编号</param>
        /// <param name="action">Job动作类型</param>
        public async Task PutJobToQueue(string jobKey, JobActionType action, string description)
        {
            var hostService = GetService<ITimerHostService>();
            if (string.IsNullOrEmpty(jobKey))
            {
                throw new ArgumentNullException("jobKey");
            }

            if (hostService.IsRegisterHost==false)
            {
                Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Debug】【用户操作】客户端主机未注册。");
            }

            // 从服务端获取相应的Job任务
            var job = await _adapterService.GetJob(null, jobKey);

            if (job == null)
            {
                LogError(ResultCode.ErrorInfo, "指定的Job任务(" + jobKey + ")不存在。");
                _adapterService.SendJobNotice(null, jobKey, JobClientNoticeType.Other, "任务不存在");
                return;
            }

            _queue.Enqueue(new JobAction(job, action, description));

            if (cancellationToken != null && cancellationToken.IsCancellationRequested == false)
            {
                cancellationToken.Cancel();
            }
        }

        /// <summary>
        /// 向下载任务的内存队列中添加任务线程信息(已封装了基本Job信息)
        /// </summary>
        public void PutJobToQueue(ITimerJob job, JobActionType action, string description)
        {
            _queue.Enqueue(new JobAction(job, action, description));

            cancellationToken.Cancel();

        }

        /// <summary>
        /// 执行所有动作
        /// </summary>
        public void ExecuteAllActions()
        {
            Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Debug】【JobHost日志】- JobAction队列长度:{_queue.Count}");
            while (_queue.Count > 0)
            {
                JobAction action = null;
                if (_queue.TryDequeue(out action))
                {
                    // 执行Load
                    switch (action.Action)
                    {
                        case JobActionType.Execute:
                            var job = action.Job;
                            ExecuteJob(null, job.JobKey);
                            break;
                        case JobActionType.Load:
                            LoadJob(action.Job, false);
                            break;
                        case JobActionType.Unload:
                            UnloadJob(action.Job, action.Descripiton);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        #endregion

        public override IMonitorInfo GetMonitorInfo() => null;
    }
}
