using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 主机维持类型
    /// </summary>
    public enum HostKeepAliveType
    {
        /// <summary>
        /// 服务注册
        /// </summary>
        Register=0,

        /// <summary>
        /// 服务心跳
        /// </summary>
        Heartbeat=1 
    }
}
