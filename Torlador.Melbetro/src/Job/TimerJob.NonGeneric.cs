/*
 * Holds one scheduled job: its identity, the host that runs it and that host's expiry, its
 * execution results, the content to run and its schedule fields. JobKey is the SHA-256 helper
 * applied to RunHostId and OwnerWorker joined with no separator, so ("ab", "c") and ("a", "bc")
 * give the same key. A null OwnerWorker concatenates as "". Apart from JobKey and the three Is
 * flags, every member is a plain settable property.
 */
using System.Security.Cryptography;
using System.Text.Json;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;

#nullable enable
namespace Torlador.Melbetro.Job
{
    class TimerJob : ITimerJob
    {
        #region 作业调度


        /// <summary>
        /// 作业标识
        /// </summary>
        public string JobKey { get { return StringHelper.GetSHA256(RunHostId + OwnerWorker); } }
        public string Title { get; set; } = "";

        public JobFromType JobFrom { get; set; }
        /// <summary>
        /// Has no initializer, so it starts as null despite #nullable enable; JobKey then hashes
        /// RunHostId alone.
        /// </summary>
        public string OwnerWorker { get; set; }

        /// <summary>
        /// 作业提供程序类型
        /// </summary>
        public string ProviderType { get; set; }

        public string RunHostId { get; set; } = "";
        public string RunHostIp { get; set; } = "";
        /// <summary>
        /// A fixed host keeps the job, and other hosts do not try to take over its execution.
        /// </summary>
        public RunHostType RunHostType { get; set; }

        /// <summary>
        /// 作业主机是否Fixed,fix:指定运行job的主机,其他主机不会抢夺执行权
        /// </summary>
        public bool IsHostFixed { get; set; }

        /// <summary>
        /// 作业主机失效时间，
        /// </summary>
        public long HostExpireAt { get; set; }

        public int ExecuteCount { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        public ProcessStatus ResultStatus { get; set; }


        /// <summary>
        /// Holds the last run's result as text and starts as "".
        /// </summary>
        public string LastResult { get; set; } = "";

        public bool Disabled { get; set; }
        public bool ManualEnabled { get; set; }

        public JobLifeStatus Status { get; set; }


        public ScheduleType ScheduleType { get; set; }

        /// <summary>
        /// 内容类型，通常是js execute/evaluate/renderTextTemplate/renderHtmlTemplate/httpGet/httpPost
        /// </summary>
        public string ContentType { get; set; } = "";

        /// <summary>
        /// 脚本内容
        /// </summary>
        public string Content { get; set; } = "";

        /// <summary>
        /// 间隔时间(秒)
        /// </summary>
        public long Interval { get; set; }

        /// <summary>
        /// The schedule parts are stored as plain text and are not parsed or checked here.
        /// </summary>
        public string Second { get; set; } = "";
        public string Minute { get; set; } = "";
        public string Hour { get; set; } = "";
        public string Day { get; set; } = "";
        public string Month { get; set; } = "";
        public string Year { get; set; } = "";

        /// <summary>
        /// All three flags are derived from the single ScheduleType, so at most one of them is true
        /// at any time.
        /// </summary>
        public bool IsInterval { get { return ScheduleType == ScheduleType.Interval; } }
        public bool IsWeekDay { get { return ScheduleType == ScheduleType.Week; } }
        public bool IsDay { get { return ScheduleType == ScheduleType.Day; } }

        #endregion
    }
}
