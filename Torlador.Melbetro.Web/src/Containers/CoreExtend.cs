using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Containers
{
    /// <summary>
    /// The older forms of the registry and monitor calls that the System.Web layer makes.
    /// </summary>
    public static class CoreExtend
    {
        extension(ServicesContainer)
        {
            public static void AddService(params IService[] services) => ServicesContainer.AddServices(services);

            /// <summary>
            /// 按会话取服务；user 只标识调用者（核心的注册表不再按用户区分）。
            /// </summary>
            public static T GetService<T>(T defaultValue = default, string sessionId = null, string user = "") where T : IService
                => string.IsNullOrEmpty(sessionId) ? ServicesContainer.GetService<T>(defaultValue) : ServicesContainer.GetService<T>(defaultValue, sessionId);
        }

        extension(SysMonitor)
        {
            public static string[] GetInternalIP(bool containsIPv6 = true) => SysMonitor.GetInternalIp(containsIPv6);
        }
    }
}
