using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using static Torlador.Melbetro.Tasking.ITaskIssuer;
using static Torlador.Melbetro.Tasking.TaskAction;

namespace Torlador.Melbetro.Tasking;

/// <summary>
/// A task is its own issuer, so issuer identity comes from the task itself. TaskAction values are
/// distinct bits (1, 2, 4, 8), so Actions can hold several at once, e.g. Create | Read = 5, and
/// each can be tested with HasFlag.
/// </summary>
public interface ITask : ITaskIssuer
{
    /// <summary>
    /// 任务标识名称，相当于唯一Key
    /// </summary>
    string TaskName { get; }

    /// <summary>
    /// 任务类型的FulllName
    /// </summary>
    string TaskActionTypeFullName { get; }

    /// <summary>
    /// 标志任务的类型，如创建一个新对象时、读取某个对象时、修改时、删除时。
    /// </summary>
    TaskAction Actions { get; }

    /// <summary>
    /// 任务可执行开始时间
    /// </summary>
    public long StartTime { get; set; }

    /// <summary>
    /// 任务可执行结束时间
    /// </summary>
    public long EndTime { get; set; }

}

/// <summary>
/// 任务的行为状态
/// </summary>
public enum TaskAction
{
    /// <summary>
    /// 创建新的实例时
    /// </summary>
    [Text("创建新对象表示完成任务", LangCode.zh_CN)]
    Create = 1,

    /// <summary>
    /// 修改时
    /// </summary>
    [Text("修改对象表示完成任务", LangCode.zh_CN)]
    Update = 2,

    /// <summary>
    /// 查看时
    /// </summary>
    [Text("查看对象表示完成任务", LangCode.zh_CN)]
    Read = 4,

    /// <summary>
    /// 删除时
    /// </summary>
    [Text("删除对象表示完成任务", LangCode.zh_CN)]
    Delete = 8,
}
