/*
 * Separates job log entries written for the job (0) from those written for its driver (1).
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务日志类型
    /// </summary>
    public enum LogType
    {
        [Torlador.Melbetro.Attributes.Text("任务", LangCode.zh_CN)]
        Job = 0,
        [Torlador.Melbetro.Attributes.Text("驱动", LangCode.zh_CN)]
        Provider = 1
    }
}
