using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro
{
    /// <summary>
    /// 系统监控数据类型
    /// </summary>
    public enum SysMonitorDataType
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 系统错误代码返回情况
        /// </summary>
        ErrorCode = 1,
        /// <summary>
        /// 系统服务运行情况
        /// </summary>
        Services = 2,

        /// <summary>
        /// 系统服务内部运行监控情况
        /// </summary>
        ServiceMonitor = 4,
        // the System.Web layer (001) asks for every kind at once
        Session = 8,
        All = ErrorCode | Services | ServiceMonitor | Session
    }
}
