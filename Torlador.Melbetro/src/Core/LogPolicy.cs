using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Core
{
    /// <summary>
    /// 日志策略
    /// </summary>
    public enum LogPolicy
    {
        /// <summary>
        /// 包含所有日志（相当于记录等级为Info）
        /// </summary>
        All = 0,
        /// <summary>
        /// 每天一个文件
        /// </summary>
        EveryDay = 1,
        /// <summary>
        /// 每小时一个文件
        /// </summary>
        EveryHour = 2,
        /// <summary>
        /// 每分钟一个文件
        /// </summary>
        EveryMinute = 3
    }
}
