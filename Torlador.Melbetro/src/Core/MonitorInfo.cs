/*
 * Holds a small snapshot of a running service: its full type name, its token and its life scope,
 * copied once from the service by the second constructor. The parameterless constructor leaves all
 * three properties at their defaults for later assignment.
 */
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Extensions;
using System.Security.Cryptography;

namespace Torlador.Melbetro.Core
{
    public class MonitorInfo : IMonitorInfo
    {
        public MonitorInfo()
        {
        }

        /// <summary>
        /// 服务实例的基本运行信息
        /// </summary>
        public MonitorInfo(IService service)
        {
            ServiceType = service.GetType().FullName;
            Token = service.Token;
            LifeScope = service.LifeScope;
        }

        /// <summary>
        /// 服务类型
        /// </summary>
        public string ServiceType { get; set; }

        /// <summary>
        /// 服务令牌
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 生命周期
        /// </summary>
        public ServiceLifeScope LifeScope { get; set; }
    }
}
