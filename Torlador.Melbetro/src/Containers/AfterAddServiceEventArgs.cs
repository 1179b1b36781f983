using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Containers;

/// <summary>
/// 服务添加成功后触发的回调事件参数
/// </summary>
public class AfterAddServiceEventArgs : EventArgs
{
    /// <summary>
    /// 获取添加成功后的服务全名
    /// </summary>
    public string FullName { get; private set; }

    /// <summary>
    /// 获取添加成功后的SessionId
    /// </summary>
    public string SessionId { get; private set; }

    /// <summary>
    /// 获取添加成功后的服务入口ID
    /// </summary>
    public string EntryId { get; private set; }

    /// <summary>
    /// 获取添加成功后的服务类型
    /// </summary>
    public Type ServiceType { get; private set; }

    /// <summary>
    /// 获取添加成功后的服务生命周期类型
    /// </summary>
    public ServiceLifeScope Proxcy { get; private set; }

    /// <summary>
    /// 创建服务添加成功后触发的回调事件参数
    /// </summary>
    /// <param name="fullName">添加成功后的服务全名</param>
    /// <param name="entryId">添加成功后的服务入口ID</param>
    /// <param name="serviceType">添加成功后的服务类型</param>
    /// <param name="proxcy">生命结构类型</param>
    /// <param name="sessionId">添加成功后的SessionId</param>
    public AfterAddServiceEventArgs(string fullName, string entryId, Type serviceType, ServiceLifeScope proxcy, string sessionId = "")
    {
        // Values are only set here; the private setters keep the arguments fixed after creation.
        FullName = fullName;
        EntryId = entryId;
        ServiceType = serviceType;
        Proxcy = proxcy;
        // SessionId defaults to an empty string when no session is supplied.
        SessionId = sessionId;
    }
}
