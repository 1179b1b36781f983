using Torlador.Melbetro.Factory;

namespace Torlador.Melbetro.Log
{
    /// <summary>
    /// 日志服务接口
    /// </summary>
    public interface ILogService: IServicesFactory<ILogServiceProvider>
    {
        /// <summary>
        /// 日志输出等级
        /// </summary>
        LogLevel LogLevel { get; set; }

        /// <summary>
        /// Capture methods mirror those on ILogServiceProvider; BeginCapture opens a batch, and
        /// either CancelCapture or CommitCapture should end it. flagMsg defaults to empty text.
        /// </summary>
        void BeginCapture(string flagMsg = "");
        /// <summary>
        /// Discards the batch opened by BeginCapture.
        /// </summary>
        void CancelCapture();
        /// <summary>
        /// Writes the batch opened by BeginCapture.
        /// </summary>
        void CommitCapture();
        /// <summary>
        /// 写入数据库SQL语句记录
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sqlType"></param>
        /// <param name="opType"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        void DbSql(string sql, SqlQueryType sqlType, SqlOpType opType, long start = 0, long end = 0);
        /// <summary>
        /// 写入调试信息
        /// </summary>
        void Debug<T>(T code, params string[] args) where T : Enum;
        /// <summary>
        /// 写入警告信息
        /// </summary>
        void Warn<T>(T code, params string[] args) where T : Enum;
        /// <summary>
        /// 写入提示信息
        /// </summary>
        void Info<T>(T code, params string[] args) where T : Enum;
        /// <summary>
        /// 写入异常信息
        /// </summary>
        void Error<T>(T code, params string[] args) where T : Enum;
        /// <summary>
        /// 写入异常信息
        /// </summary>
        /// <returns></returns>
        void Error<T>(T code, string[] args, long logTime = 0, LogSource source = LogSource.System) where T : Enum;
        /// <summary>
        /// 写入警告信息
        /// </summary>
        /// <param name="code"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        void Warn<T>(T code, string[] args, long logTime = 0, LogSource source = LogSource.System) where T : Enum;
        /// <summary>
        /// 写入提示信息
        /// </summary>
        /// <param name="code"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        void Info<T>(T code, string[] args, long logTime = 0, LogSource type = LogSource.System) where T : Enum;
        /// <summary>
        /// 写入调试信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <param name="args"></param>
        /// <param name="logTime"></param>
        /// <param name="source"></param>
        void Debug<T>(T code, string[] args, long logTime = 0, LogSource source = LogSource.Operation) where T : Enum;
        /// <summary>
        /// 写入数据记录
        /// </summary>
        /// <param name="data"></param>
        internal void WriteLog(LogData data);

        /// <summary>
        /// 资源关闭
        /// </summary>
        void Dispose();
    }
}
