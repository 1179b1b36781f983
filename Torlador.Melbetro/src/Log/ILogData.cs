namespace Torlador.Melbetro.Log
{
    /// <summary>
    /// 日志数据基础值对象
    /// 虚构的一个日志数据结构
    /// 写入时可以进行对象转换
    /// 日志提供者需转换到自定义的对象
    /// </summary>
    public interface ILogData
    {
        /// <summary>
        /// 日志标题
        /// </summary>
        string Title { get; set; }
        /// <summary>
        /// 日志时间
        /// </summary>
        long LogTime { get; set; }
        /// <summary>
        /// 日志级别
        /// </summary>
        LogLevel LogLevel { get;}
        /// <summary>
        /// 日志类型
        /// </summary>
        LogSource LogType { get; set; }
        /// <summary>
        /// 日志来源记录类
        /// </summary>
        string RefType { get; set; }
        /// <summary>
        /// 日志来源方法
        /// </summary>
        string RefMethod { get; set; }
        /// <summary>
        /// 日志正文
        /// </summary>
        string Content { get; set; }
        /// <summary>
        /// 会话
        /// </summary>
        string SessionId { get; set; }
        /// <summary>
        /// 线程ID
        /// </summary>
        string ThreadFlag { get; set; }
        /// <summary>
        /// 日志发起操作人名称，格式为： 【操作员名】【操作员ID】
        /// </summary>
        string? Operator { get; set; }

        /// <summary>
        /// HOST IP
        /// </summary>
        string HostIp { get; set; }
    }
}
