using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务执行日志对象
    /// </summary>
    public interface IJobLog
    {
        /// <summary>
        /// 日志类型
        /// </summary>
        LogType Type { get; set; }
        /// <summary>
        /// 日志时间
        /// </summary>
        long LogTime { get; set; }
        /// <summary>
        /// 任务唯一键
        /// </summary>
        string JobKey { get; set; }
        /// <summary>
        /// 任务名称
        /// </summary>
        string JobTitle { get; set; }
        /// <summary>
        /// 客户端唯一标识 字符串
        /// </summary>
        string HostId { get; set; }
        /// <summary>
        /// 日志状态
        /// </summary>
        string Status { get; set; }
        /// <summary>
        /// 日志内容
        /// </summary>
        string Log { get; set; }
    }
}
