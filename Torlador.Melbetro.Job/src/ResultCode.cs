/*
 * Internal codes for job-host log and notice entries. Each Text attribute holds a format string
 * whose {0} receives the detail text.
 */
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Job
{
    internal enum ResultCode
    {
        Start=0,
        End=1,

        [Text("JoB日志|{0}")]
        DebugInfo = 2,

        [Text("JobHost加载本地任务|{0}")]
        LoadJobWorker = 3,

        [Text("JobHost加载远程任务|{0}")]
        LoadRemoteJobs = 4,

        [Text("JobHost日志|{0}")]
        ErrorInfo = 5,


        /// <summary>
        /// 向管理端发送通知失败。原因：{0}。
        /// </summary>
        [Text("MessageHost日志|向管理端发送通知失败:{0}。")]
        J6004 = 6004,
    }
}
