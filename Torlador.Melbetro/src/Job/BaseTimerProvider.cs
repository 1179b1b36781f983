/*
 * Runs one timer job in a single process on a System.Timers.Timer. Bind stores the job and
 * schedule and builds a disabled timer. StartAsync sets the first interval from the schedule and
 * starts the timer. Each Elapsed tick checks the start/end window, sets the interval for the
 * following run and hands off to InvokeRun. InvokeRun and the manual ExecuteAsync both fetch
 * content through GetContentAsync, call the subclass's Run, and wrap it in BeginRun/EndRun, which
 * keep the running count and raise the before/after events; status and messages go to the job host
 * adapter when one is registered, and ContentBase gives job contents a JSON ToString.
 */
using Torlador.Melbetro.Extensions;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace Torlador.Melbetro.Job
{
    using Exception = System.Exception;
    /// <summary>
    /// 基础定时器组件(非分布式模式)
    /// </summary>
    public abstract class BaseTimerProvider<TJobContent> : ITimerProvider where TJobContent : IJobContent
    {
        #region 字段
        // 指定的工作
        internal ITimerJob Job { get; private set; }
        // 运行计划
        internal ITimerSchedule Schedule { get; private set; }

        //时钟对象
        private System.Timers.Timer timer;
        //运行中任务数
        private int _runnerCount;

        #endregion

        #region Job属性

        /// <summary>
        /// Job标识
        /// </summary>
        public string Key => Job.JobKey;
        /// <summary>
        /// Job标题
        /// </summary>
        public string Title => Job.Title;
        /// <summary>
        /// 工作内容类型
        /// </summary>
        public string ContentType { get; } = typeof(TJobContent).FullName;
        /// <summary>
        /// 是否允许手动执行
        /// </summary>
        public bool ManualEnabled => Job.ManualEnabled;
        /// <summary>
        /// 是否自动触发
        /// </summary>
        public bool AutoReset => Schedule.IsOnce;
        /// <summary>
        /// 计划描述
        /// </summary>
        public string ScheduleDes => Schedule.ToString();
        /// <summary>
        /// 并发执行限制
        /// </summary>
        public int MaxCount { get; set; } = 0;
        /// <summary>
        /// 运行中线程数
        /// </summary>
        public int RunnerCount
        {
            get
            {
                return _runnerCount;
            }
        }

        /// <summary>
        /// 起始时间戳(毫秒)
        /// </summary>
        public long StartTime => Schedule.StartTime;

        /// <summary>
        /// 结束时间戳(毫秒)
        /// </summary>
        public long EndTime => Schedule.EndTime;
        #endregion

        #region 实现属性

        /// <summary>
        /// 当前状态
        /// </summary>
        public TimerStatus Status { get; private set; }

        /// <summary>
        /// 权重
        /// </summary>
        public long Weight => Schedule.GetWeight();
        #endregion

        #region 虚事件
        /// <summary>
        /// 结束事件，其后会进行回收
        /// </summary>
        public event EventHandler OnAfterClosed;
        /// <summary>
        /// 运行前事件
        /// </summary>
        public event EventHandler OnBeforeRun;
        // 运行后事件
        public event EventHandler<JobResult> OnAfterRun;
        #endregion

        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        public BaseTimerProvider()
        {

        }
        /// <summary>
        /// 析构
        /// </summary>
        ~BaseTimerProvider()
        {
            timer?.Dispose();
        }
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            timer?.Dispose();
        }
        #endregion

        #region 内部方法

        /// <summary>
        /// 执行工作内容
        /// </summary>
        protected abstract Task<JobResult> Run(IJobContent jobContent);

        /// <summary>
        /// 绑定到工作
        /// </summary>
        public virtual void Bind(ITimerJob job, ITimerSchedule schedule)
        {
            // Bind must run before StartAsync, Stop or Close, because those use the timer that is
            // created here.
            Job = job;
            Schedule = schedule;

            // MaxCount goes back to 0, which InvokeRun treats as no limit on concurrent runs.
            MaxCount = 0;

            timer = new System.Timers.Timer();

            // Elapsed is wired while the timer is disabled; it stays disabled until StartAsync
            // sets an interval and starts it.
            timer.Elapsed += t_Elapsed;
            timer.AutoReset = AutoReset;
            timer.Enabled = false;

            Status = TimerStatus.Created;
            AddTimerLog($"定时器({GetType().FullName})已创建,未启动。");

        }
        /// <summary>
        /// 启动定时任务
        /// </summary>
        /// <param name="atOnce">立刻执行一次</param>
        public virtual async Task StartAsync(bool atOnce = false)
        {
            // Times are millisecond timestamps: now = 1,000,000 and a next time of 1,030,000 give
            // next = 30,000, so the first tick is 30 s away and the log shows 30.
            var now = DateTime.Now.ToLongTimeStamp();
            var next = Schedule.GetNextTime(now) - now;
            // A next time at or before now means the schedule has nothing left, so the timer is
            // disposed and Status stays Created, as Bind left it.
            if (next > 0)
            {
                timer.Interval = next;
                timer.Start();
                Status = TimerStatus.Started;
                AddTimerLog($"定时器({GetType().FullName})时钟启动，距离下次执行还剩：{next / 1000}（秒）。");
                // With atOnce the job also runs straight away, after the timer has started, so the
                // first scheduled tick still comes at its own time.
                if (atOnce)
                {
                    await InvokeRun();
                }
            }
            else
            {
                timer.Dispose();
                AddTimerLog($"定时器({GetType().FullName})启动失败：无有效的执行计划。");
            }
        }

        /// <summary>
        /// 暂停定时任务
        /// </summary>
        /// <param name="reason">暂停原因</param>
        public virtual void Stop(string reason)
        {
            // Stop and Close do nothing once the provider is closed; Stop only halts the timer,
            // which StartAsync can start again after it recomputes the interval.
            if (Status == TimerStatus.Closed) { return; }
            timer.Stop();
            Status = TimerStatus.Stoped;
            AddTimerLog($"定时器({GetType().FullName})时钟暂停：" + reason);
        }
        /// <summary>
        /// 关闭定时任务(非自动任务销毁时)
        /// </summary>
        /// <param name="reason">关闭原因</param>
        public virtual void Close(string reason)
        {
            if (Status == TimerStatus.Closed) { return; }
            // The steps run in order: stop, dispose, mark Closed, log, and then raise
            // OnAfterClosed last, so its handlers see a provider that is already closed.
            timer.Stop();
            timer.Dispose();
            Status = TimerStatus.Closed;
            AddTimerLog($"定时器({GetType().FullName})时钟关闭：" + reason);
            Dispose();
            OnAfterClosed?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// 开始执行
        /// </summary>
        protected void BeginRun(object args = null)
        {
            // Each BeginRun is paired with an EndRun; the count between them is what InvokeRun
            // compares with MaxCount.
            _runnerCount++;
            if (OnBeforeRun != null)
                OnBeforeRun(this, new EventArgs());
            else
            {
                AddTimerLog("驱动器未注册OnBeforeRun事件");
            }
        }
        /// <summary>
        /// 结束执行
        /// </summary>
        protected void EndRun(JobResult result = null)
        {
            _runnerCount--;
            if (OnAfterRun != null)
                OnAfterRun(this, result);
            else
            {
                AddTimerLog("驱动器未注册OnAfterRun事件");
            }
        }

        #endregion

        #region 时钟事件
        /// <summary>
        /// 异步执行
        /// </summary>
        private async void t_Elapsed(object source, ElapsedEventArgs e)
        {
            // A StartTime or EndTime of 0 means no bound; outside the window the tick returns
            // without touching the interval or the enabled state.
            var dt = DateTime.Now.ToLongTimeStamp();
            if (EndTime > 0 && EndTime < dt)
            {
                AddTimerLog($"定时器({GetType().FullName})任务已失效({EndTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss")})。");
                return;
            }
            if (StartTime > 0 && StartTime > dt)
            {
                AddTimerLog($"定时器({GetType().FullName})任务未到开始时间({StartTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss")})。");
                return;
            }
            // The interval is set from this tick's time before the run starts, so the time a run
            // takes does not shift the next tick; with no later time the timer is switched off and
            // this becomes the last run.
            var next = Schedule.GetNextTime(dt);
            if (next > dt)
            {
                timer.Interval = next - dt;
            }
            else
            {
                timer.Enabled = false;
            }
            await InvokeRun();
        }

        private async Task InvokeRun()
        {
            // A MaxCount of 0 or below means unlimited; with MaxCount = 2 and two runs in flight,
            // the tick is skipped without a log and Status is left as it was.
            if (MaxCount == 0 || MaxCount < 0 || _runnerCount < MaxCount)
            {
                Status = TimerStatus.Running;
                // The body runs on a thread-pool task and is awaited, so this method completes
                // only after Run and EndRun are done.
                await Task.Run(async () =>
                {
                    //开始统计
                    BeginRun();

                    // The managed thread id serves only to tag this run's log lines.
                    var _id = Thread.CurrentThread.ManagedThreadId;
                    AddTimerLog($"定时器({GetType().FullName})异步线程({_id})开始执行。");
                    JobResult rs = null;
                    // A null content (none supplied by the worker or the adapter, or a fetch error) skips Run and
                    // yields a success result.
                    var content = await GetContentAsync(null);
                    if (content != null)
                    {
                        try
                        {
                            rs = await Run(content);
                        }
                        catch (Exception ex)
                        {
                            // A Run that throws becomes a failed JobResult that carries the
                            // exception message, so EndRun still runs and the count goes back
                            // down.
                            rs = new JobResult(false, ex.Message, null);
                            AddTimerLog($"定时器({GetType().FullName})异步线程({_id})执行失败：" + ex.Message);
                        }
                    }

                    if (rs == null)
                    {
                        rs = new JobResult { Success = true, Message = "没有要处理到任务内容" };
                    }

                    AddTimerLog($"定时器({GetType().FullName})异步线程({_id})执行结束。执行结果：" + rs.Message);
                    //递减统计
                    EndRun(rs);
                });
                AddTimerLog($"定时器({GetType().FullName})异步线程启动：共{_runnerCount + 1}个线程并发执行。");
            }
        }
        #endregion

        /// <summary>
        /// 手动执行工作单元
        /// </summary>
        /// <param name="owner">计划任务内容参数</param>
        /// <returns>任务执行结果</returns>
        public async Task<JobResult> ExecuteAsync(Core.IOwner owner)
        {
            JobResult rs = null;
            // Manual runs check only ManualEnabled, not MaxCount, yet they still count in
            // _runnerCount through BeginRun/EndRun.
            if (ManualEnabled)
            {
                //开始统计
                BeginRun();

                var content = await GetContentAsync(owner);
                if (content != null)
                {
                    rs = await Run(content);
                }

                if (rs == null)
                {
                    rs = new JobResult { Success = true, Message = "没有要处理到任务内容" };
                }
                EndRun(rs);

                if (rs != null)
                {
                    if (rs.Success)
                    {
                        AddJobLog("手动触发任务执行成功。" + rs.Message);
                    }
                    else
                    {
                        AddJobLog("手动触发任务执行失败。" + rs.Message);
                    }
                }
            }
            else
            {
                AddJobLog($"该Job【{(String.IsNullOrEmpty(Title) ? "无标题" : Title)}】禁止手动执行");
            }
            // Returns null when manual execution is disabled; otherwise it returns a result, which
            // is at least the default success one.
            return rs;
        }
        /// <summary>
        /// 获取运行参数
        /// </summary>
        public async Task<IJobContent> GetContentAsync(Core.IOwner owner, long time = 0)
        {
            IJobContent content = null;
            try
            {
                // A local job (TimerJob<TJobContent>) gets its content through its worker; a remote job
                // from the job server, through the job host adapter.
                if (Job is TimerJob<TJobContent>)
                {
                    // The time argument reaches only the local worker; the adapter call gets just
                    // the owner and the job key.
                    content = await (Job as TimerJob<TJobContent>).GetContentAsync(owner, time);
                }
                else
                {
                    // When no adapter is registered, the content stays null.
                    var adapter = Containers.ServicesContainer.GetService<IJobHostAdapterService>(null);
                    if (adapter != null)
                    {
                        content = await adapter.GetJobContent<TJobContent>(owner, Job.JobKey);
                    }
                }
            }
            catch (Exception error)
            {
                // Any failure is logged through AddJobLog and becomes a null content, which both
                // callers treat as nothing to process.
                AddJobLog("获取JobContent发生异常：" + error.ToString());
            }
            return content;
        }

        /// <summary>
        /// 获取接下来的若干次运行时间戳
        /// </summary>
        public long[] GetScheduleList(int count = 5)
        {
            // Asks the schedule for count timestamps after the current time.
            return Schedule.GetNextTimeList(DateTime.Now.ToLongTimeStamp(), count);
        }
        /// <summary>
        /// 添加JOB运行日志
        /// </summary>
        ///	<param name="logMsg">信息内容</param>
        public virtual void AddJobLog(string logMsg)
        {
            // The adapter is looked up on every call; when none is registered, the message is
            // dropped.
            var dll = Containers.ServicesContainer.GetService<IJobHostAdapterService>(null);
            if (dll == null) { return; }
            dll.AddJobLog(Job, logMsg);
        }
        /// <summary>
        /// 添加JOB运行日志
        /// </summary>
        ///	<param name="logMsg">信息内容</param>
        public virtual void AddTimerLog(string logMsg)
        {
            var dll = Containers.ServicesContainer.GetService<IJobHostAdapterService>(null);
            if (dll == null) { return; }
            // The current Status goes with each message, so a line logged before a status change
            // carries the earlier status.
            dll.AddTimerLog(Job, logMsg, Status.ToString());
        }
    }
    /// <summary>
    /// Content容器
    /// </summary>
    public abstract class ContentBase : IJobContent
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public ContentBase()
        {
        }
        /// <summary>
        /// 序列化为语句
        /// </summary>
        public override string ToString() => this.SerializeContent();
        /// <summary>
        /// 序列化为Json字符串
        /// </summary>
        public string SerializeContent() => Helpers.JsonHelper.GetJsonString(this);
    }
}
