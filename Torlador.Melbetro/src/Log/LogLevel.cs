using System.ComponentModel;

namespace Torlador.Melbetro.Log
{
    ///<summary>
    ///日志级别
    ///</summary>
    public enum LogLevel
    {
        /// <summary>
        /// 无
        /// </summary>
        [Description("无")]
        None = 0,
        /// <summary>
        /// 调试
        /// </summary>
        [Description("调试")]
        Debug = 1,
        /// <summary>
        /// SQL执行
        /// </summary>
        [Description("SQL")]
        DbSql = 2,
        /// <summary>
        /// 信息
        /// </summary>
        [Description("信息")]
        Info = 4,
        /// <summary>
        /// 警告
        /// </summary>
        [Description("警告")]
        Warn = 8,
        /// <summary>
        /// 错误
        /// </summary>
        [Description("异常")]
        Error = 16,
        /// <summary>
        /// 全部
        /// </summary>
        [Description("全部")]
        ALL = 31,
        // the names other parts use: Fatal (Error), Warning (Warn, 014), Information, Sql and All (016); standing after the members
        // keeps Error.ToString() "Error" (for equal values the first declared name is the one ToString gives)
        Fatal = Error, Warning = Warn, Information = Info, Sql = DbSql, All = ALL,
        // the name the Job part (015) uses for its host's failures
        Critical = Error
    }
}
