using System;
using Torlador.Melbetro;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.ModelProvider;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 定时任务日志{ 定时任务日志, timer_job_log, id }
    /// </summary>
    [Serializable]
    [Table("定时任务日志", "timer_job_log", "id")]
    public class TimerJobLogModel : BizObjectBase, ITimerJobLog
    {
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public TimerJobLogModel()
        {
            // LogTime is stamped from local time as each entry is built, so a log made with no
            // explicit time still carries when it was created; callers may overwrite it before
            // saving.
            LogTime = ExtendMethods.ToLongTimeStamp(DateTime.Now);
        }

        #region GeneratedCode

        /// <summary>
        /// 日志时间{ log_time, log_time}
        /// </summary>
        [NumericType("log_time", "log_time", "日志时间", 20, 13)]
        public long LogTime
        {
            get;
            set;
        }

        /// <summary>
        /// 任务ID{ job_id, job_id}
        /// </summary>
        [StringType("job_id", "job_id", "任务ID", 22, 40)]
        public string JobId
        {
            get;
            set;
        }

        /// <summary>
        /// 标题{ job_title, job_title}
        /// </summary>
        [StringType("job_title", "job_title", "标题", 24, 256)]
        public string JobTitle
        {
            get;
            set;
        }


        /// <summary>
        /// 类别{ type, type}
        /// </summary>
        [StringType("type", "type", "类别", 25, 20)]
        public LogType Type
        {
            // Type is an enum mapped onto a string column of length 20, so any new LogType name
            // must fit in 20 characters.
            get;
            set;
        }
        /// <summary>
        /// 主机ID{ host_id, host_id}
        /// </summary>
        [StringType("host_id", "host_id", "主机ID", 26, 50)]
        public string HostId
        {
            get;
            set;
        }

        /// <summary>
        /// 主机IP{ host_ip, host_ip}
        /// </summary>
        [StringType("host_ip", "host_ip", "主机IP", 27, 50)]
        public string HostIp
        {
            get;
            set;
        }

        /// <summary>
        /// 状态{ status, status}
        /// </summary>
        [StringType("status", "status", "状态", 28, 30)]
        public string Status
        {
            get;
            set;
        }

        /// <summary>
        /// 内容{ log, 内容}
        /// </summary>
        [TextType("log", "log", "内容", 30, 1000)]
        public string Log
        {
            // Log is limited to 1000 characters, and job log text embeds free-form reasons and
            // results, so long messages may not fit.
            get;
            set;
        }

        #endregion
    }
}
