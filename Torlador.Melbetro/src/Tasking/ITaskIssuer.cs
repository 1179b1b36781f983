namespace Torlador.Melbetro.Tasking;

/// <summary>
/// Who issues a task, identified by type full name plus object key, shown by name and image.
/// </summary>
public interface ITaskIssuer
{
    /// <summary>
    /// 发起者的类和程序集
    /// </summary>
    string IssuerTypeFullName { get; }

    /// <summary>
    /// 发起者的Key
    /// </summary>
    string IssuerObjectKey { get; }

    /// <summary>
    /// 发起者的名称
    /// </summary>
    string IssuerName { get; }

    /// <summary>
    /// 发起者的头像
    /// </summary>
    string IssuerImage { get; }
}
