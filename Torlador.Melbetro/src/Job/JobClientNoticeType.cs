using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Torlador.Melbetro.Job
{
    /// <summary>
    /// 任务执行节点通知类型
    /// </summary>
    [JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum JobClientNoticeType
    {
        /// <summary>
        /// The string-enum converter writes member names to JSON, not numbers; renaming a member
        /// breaks payloads already stored or sent, while reordering changes only the implicit
        /// numeric values. Values after None are implicit, so inserting a member renumbers every
        /// later one.
        /// </summary>
        [Description("无")]
        None = 0,
        /// <summary>
        /// 任务已启用
        /// </summary>
        [Description("任务启用")]
        Enabled,
        /// <summary>
        /// 任务已禁用
        /// </summary>
        [Description("任务禁用")]
        Disabled,


        /// <summary>
        /// 通知任务加载
        /// </summary>
        [Description("加载任务")]
        Load,
        /// <summary>
        /// 通知任务卸载
        /// </summary>
        [Description("卸载任务")]
        Unload,
        /// <summary>
        /// 通知任务立即执行
        /// </summary>
        [Description("立即执行")]
        Execution,

        /// <summary>
        /// 任务已加载完成
        /// </summary>
        [Description("任务已加载")]
        Loaded,
        /// <summary>
        /// 任务已卸载完成
        /// </summary>
        [Description("任务已卸载")]
        Unloaded,
        /// <summary>
        /// 任务已开始执行
        /// </summary>
        [Description("正在执行")]
        Executing,
        /// <summary>
        /// 任务已休眠
        /// </summary>
        [Description("已休眠")]
        Sleeped,
        /// <summary>
        /// 任务已执行成功
        /// </summary>
        [Description("执行成功")]
        RunSuccess,
        /// <summary>
        /// 任务已执行失败
        /// </summary>
        [Description("执行失败")]
        RunFailure,
        /// <summary>
        /// 任务已关闭
        /// </summary>
        [Description("已关闭")]
        Closed,
        /// <summary>
        /// 其他（如任务不属于该主机）
        /// </summary>
        [Description("其他")]
        Other,
    }
}
