namespace Torlador.Melbetro.Tasking;

/// <summary>
/// Who does a task, identified by type full name plus object key, shown by name and image.
/// </summary>
public interface ITaskExecutor
{
    /// <summary>
    /// 执行者的类和程序集
    /// </summary>
    string ExecutorTypeFullName { get; }

    /// <summary>
    /// 执行者的Key
    /// </summary>
    string ExecutorObjectKey { get; }

    /// <summary>
    /// 执行者的名称
    /// </summary>
    string ExecutorName { get; }

    /// <summary>
    /// 执行者的头像
    /// </summary>
    string ExecutorImage { get; }
}
