using System.ComponentModel;

namespace Torlador.Melbetro.Log
{
    ///<summary>
    ///日志来源
    ///</summary>
    public enum LogSource
    {
        /// <summary>
        /// 操作日志
        /// </summary>
        [Description("操作日志")]
        Operation = 0,
        /// <summary>
        /// 系统日志，由系统本身自动调用记录
        /// </summary>
        [Description("系统日志")]
        System,
        /// <summary>
        /// 任务宿主端日志
        /// </summary>
        [Description("JobHost日志")]
        JobHost,
        /// <summary>
        /// 消息宿主端日志
        /// </summary>
        [Description("MsgHost日志")]
        MsgHost,
        // the name other parts use for System (logged by the service itself)
        Service = System,
        // the names the Logger plug-in (016) uses: business/user logs are operation logs, server logs system logs
        BizLog = Operation, User = Operation, Server = System,
        // the name the Job part (015) uses for its job host
        TimerHost = JobHost
    }
}
