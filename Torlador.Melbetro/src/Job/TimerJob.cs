using Torlador.Melbetro.Core;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 本地任务
    /// </summary>
    /// <typeparam name="TJobContent"></typeparam>
    class TimerJob<TJobContent> : ITimerJob
        where TJobContent : IJobContent
    {
        /// <summary>
        /// The worker that created this job; content is always fetched back through it.
        /// </summary>
        private IJobWorker _ownerWorker;
        /// <summary>
        /// 作业编码
        /// </summary>
        public string JobKey { get; set; }
        /// <summary>
        /// 作业名称
        /// </summary>
        public string Title { get; set; } = "";
        /// <summary>
        /// 运行主机Id
        /// </summary>
        public string RunHostId { get; set; } = "";
        /// <summary>
        /// 运行主机Ip
        /// </summary>
        public string RunHostIp { get; set; } = "";
        /// <summary>
        /// 作业来源类型
        /// </summary>
        public JobFromType JobFrom { get; set; }
        /// <summary>
        /// 作业拥有者（工作器类）
        /// </summary>
        public string OwnerWorker { get; set; }
        /// <summary>
        /// 作业提供器类
        /// </summary>
        public string ProviderType { get; set; }
        /// <summary>
        /// 上次执行的结果/运行状态信息
        /// </summary>
        public string LastResult { get; set; } = "";
        /// <summary>
        /// 执行主机类型：计算服务器、代理服务器、钉钉、邮件、短信、微信等
        /// </summary>
        public RunHostType RunHostType { get; set; }
        /// <summary>
        /// 是否固定主机------是否固定驱动主机/代理主机运行（本机或者指定主机运行），默认为true
        /// </summary>
        public bool IsHostFixed { get; set; }
        /// <summary>
        /// 主机过期时间
        /// </summary>
        public long HostExpireAt { get; set; }
        /// <summary>
        /// 执行次数
        /// </summary>
        public int ExecuteCount { get; set; }
        /// <summary>
        /// 执行的结果
        /// </summary>
        public ProcessStatus ResultStatus { get; set; }
        /// <summary>
        /// 作业内容类
        /// </summary>
        public string ContentType { get; set; } = "";
        /// <summary>
        /// 是否禁用
        /// </summary>
        public bool Disabled { get; set; }
        /// <summary>
        /// 手动启用，作业默认禁用为true启用为false
        /// </summary>
        public bool ManualEnabled { get; set; }
        /// <summary>
        /// 作业生命周期状态
        /// </summary>
        public JobLifeStatus Status { get; set; }
        /// <summary>
        /// 开始执行的时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 计划类型
        /// </summary>
        public ScheduleType ScheduleType { get; set; }
        /// <summary>
        /// 是否是时间段
        /// </summary>
        public bool IsInterval => ScheduleType == ScheduleType.Interval;
        /// <summary>
        /// 是否是周间隔
        /// </summary>
        public bool IsWeekDay => ScheduleType == ScheduleType.Week;
        /// <summary>
        /// 是否是天间隔
        /// </summary>
        public bool IsDay => ScheduleType == ScheduleType.Day;
        /// <summary>
        /// 时间间隔
        /// </summary>
        public long Interval { get; set; }
        /// <summary>
        /// 秒
        /// </summary>
        public string Second { get; set; } = "";
        /// <summary>
        /// 分
        /// </summary>
        public string Minute { get; set; } = "";
        /// <summary>
        /// 时
        /// </summary>
        public string Hour { get; set; } = "";
        /// <summary>
        /// 天
        /// </summary>
        public string Day { get; set; } = "";
        /// <summary>
        /// 月
        /// </summary>
        public string Month { get; set; } = "";
        /// <summary>
        /// 年
        /// </summary>
        public string Year { get; set; } = "";
        /// <summary>
        /// 执行的时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="worker"></param>
        public TimerJob(IJobWorker worker)
        {
            // The worker passes itself while still in its constructor, so only store the reference
            // here and call nothing on it.
            _ownerWorker = worker;
        }
        /// <summary>
        /// 获取作业内容
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public virtual async Task<IJobContent?> GetContentAsync(IOwner owner, long time = 0)
        {
            // Stays null when no worker is set, so callers must accept a null content.
            IJobContent? content = null;
            //经由工作器获取作业内容
            if (_ownerWorker != null)
            {
                // Goes through the worker's interface method, which uses the worker's own cached
                // job rather than this instance.
                content = await _ownerWorker.GetJobContentAsync(owner, time);
            }
            // Null or default content is returned as is; no fallback content is created here.
            return content;
        }
    }
}
