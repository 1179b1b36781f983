/*
 * Sends log entries to every inner ILogServiceProvider held by the base factory, after filtering
 * them with the LogLevel flags. Enum codes become zh_CN text through FormatResultCodeText, which
 * is split into a title and content at the first '|' or '｜' and stored as LogData with host IP,
 * operator and time. Capture calls go to each provider in turn: the protected LogX overrides wrap
 * one entry in its own begin/commit pair, a clone starts capturing at once, and Dispose commits
 * before the base disposes.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Factory;
using Torlador.Melbetro.Extensions;
using System;
using System.Linq;

namespace Torlador.Melbetro.Log
{
    /// <summary>
    /// 日志服务
    /// </summary>
    public class LogService:ServicesFactoryBase<ILogServiceProvider>, ILogService
    {
        /// <summary>
        /// 监控信息
        /// </summary>
        public override Core.IMonitorInfo GetMonitorInfo()
        {
            return new Core.MonitorInfo(this);
        }
        /// <summary>
        /// 默认
        /// </summary>
        public static LogService Default { get; private set; } = new LogService(LogLevel.ALL);
        /// <summary>
        /// 周期:全程唯一
        /// </summary>
        public override Core.ServiceLifeScope LifeScope => Core.ServiceLifeScope.Sington;
        /// <summary>
        /// 执行策略
        /// </summary>
        public override ServiceExecutePolicy ExecutePolicy { get; set; }
        /// <summary>
        /// 记录等级
        /// </summary>
        public LogLevel LogLevel { get; set; } = LogLevel.Info | LogLevel.Error | LogLevel.Warn | LogLevel.Debug;
        /// <summary>
        /// 初始化
        /// </summary>
        public LogService(LogLevel logLevel = LogLevel.Info | LogLevel.Error | LogLevel.Warn | LogLevel.Debug, bool isDebug = false, params ILogServiceProvider[] providers) : base(isDebug, providers)
        {
            // The overload without providers forwards here with a single
            // ConsoleLogProvider(false); the level passed in replaces the property's default.
            LogLevel = logLevel;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public LogService(LogLevel logLevel = LogLevel.Info | LogLevel.Error | LogLevel.Warn | LogLevel.Debug, bool isDebug = false) :this(logLevel, isDebug, new[] { new ConsoleLogProvider(false) })
        {
        }
        #region 衍生实现
        /// <summary>
        /// 释放
        /// </summary>
        public override void Dispose()
        {
            // Pending captures are committed before base.Dispose runs, so buffered entries reach
            // the providers first.
            CommitCapture();
            base.Dispose();
        }
        /// <summary>
        /// DEBUG
        /// </summary>
        public void Debug<T>(T code, params string[] args) where T : Enum
        =>Debug(code, args, DateTime.Now.ToLongTimeStamp());
        /// <summary>
        /// WARN
        /// </summary>
        public void Warn<T>(T code, params string[] args) where T : Enum
        => Warn(code, args, DateTime.Now.ToLongTimeStamp());
        /// <summary>
        /// Info
        /// </summary>
        public void Info<T>(T code, params string[] args) where T : Enum
        => Info(code, args, DateTime.Now.ToLongTimeStamp());
        /// <summary>
        /// Error
        /// </summary>
        public void Error<T>(T code, params string[] args) where T : Enum
        => Error(code, args, DateTime.Now.ToLongTimeStamp(), LogSource.Operation);
        /// <summary>
        /// SQL
        /// </summary>
        public void DbSql(string sql, SqlQueryType sqlType, SqlOpType opType, long start = 0, long end = 0)
        {
            // A Build operation type returns before anything is written, so the "【构建】" prefix below
            // can never be chosen here.
            if (opType == SqlOpType.Build) { return; }
            // DbSql entries need the DbSql flag, except errors: when LogLevel lacks DbSql, an
            // Error-type statement is still written and other types are dropped.
            if ((LogLevel & LogLevel.DbSql) == LogLevel.None && opType != SqlOpType.Error) { return; }
            WriteLog(new LogData { LogLevel = LogLevel.DbSql, HostIp = GetInternalIp(false), LogTime = DateTime.Now.ToLongTimeStamp(), Content = (opType == SqlOpType.Build ? "【构建】" : "【执行】") + sql, LogType = LogSource.System, Operator = User, Title = sqlType.ToString() });
        }
        #endregion
        #region 用枚举及枚举语言代码构建
        /// <summary>
        /// 调试日志
        /// </summary>
        public void Debug<T>(T code, string[] args, long logTime = 0, LogSource source = LogSource.Operation) where T : Enum
        {
            // Each level check masks one flag; LogLevel = Info | Error leaves Debug out, so this
            // returns before any formatting.
            if ((LogLevel & LogLevel.Debug) == LogLevel.None) { return; }
            var msg = code.FormatResultCodeText(Core.LangCode.zh_CN, args);
            // Either bar splits the text: 'Load|file missing' gives the title 'Load' and content
            // from index 5, 'file missing'; 'A|B|C' keeps 'B|C' as the content; text with no bar
            // gives an empty title and the whole text as the content.
            string[] strs = msg.Split(new char[] { '|', '｜' });
            string title = strs.Length > 1 ? strs[0] : "";
            string content = msg.Substring(title.Length == 0 ? 0 : title.Length + 1);
            // The stored title starts with the enum's integer value, such as '(12)Load' for a code
            // whose value is 12; a logTime of 0 means the current time is used.
            WriteLog(new LogData { LogLevel = LogLevel.Debug, HostIp = GetInternalIp(false), LogTime = logTime == 0 ? DateTime.Now.ToLongTimeStamp() : logTime, Content = $"调试（{code}）:{title},{content}", LogType = source, Operator = User, Title = $"({code.ConvertTo<int>()}){title}" });
        }
        /// <summary>
        /// 错误日志
        /// </summary>
        public void Error<T>(T code, string[] args, long logTime = 0, LogSource source = LogSource.System) where T : Enum
        {
            // Splits the text the same way as Debug; called directly, Error defaults the source to
            // System, while the params overload passes Operation.
            if ((LogLevel & LogLevel.Error) == LogLevel.None) { return; }
            var msg = code.FormatResultCodeText(Core.LangCode.zh_CN, args);
            string[] strs = msg.Split(new char[] { '|', '｜' });
            string title = strs.Length > 1 ? strs[0] : "";
            string content = msg.Substring(title.Length == 0 ? 0 : title.Length + 1);
            WriteLog(new LogData { LogType = source, Operator = User, LogLevel = LogLevel.Error, HostIp = GetInternalIp(false), LogTime = logTime == 0 ? DateTime.Now.ToLongTimeStamp() : logTime, Content = $"错误（{code}）:{title},{content}", Title = $"({code.ConvertTo<int>()}){title}" });

        }
        /// <summary>
        /// 信息日志
        /// </summary>
        public void Info<T>(T code, string[] args, long logTime = 0, LogSource source = LogSource.Operation) where T : Enum
        {
            // Skipped unless the Info flag is set; the title and content are built as in Debug.
            if ((LogLevel & LogLevel.Info) == LogLevel.None) { return; }
            var msg = code.FormatResultCodeText(Core.LangCode.zh_CN, args);
            string[] strs = msg.Split(new char[] { '|', '｜' });
            string title = strs.Length > 1 ? strs[0] : "";
            string content = msg.Substring(title.Length == 0 ? 0 : title.Length + 1);
            WriteLog(new LogData { LogLevel = LogLevel.Info, HostIp = GetInternalIp(false), LogTime = logTime == 0 ? DateTime.Now.ToLongTimeStamp() : logTime, Content = $"信息（{code}）:{title},{content}", LogType = source, Operator = User, Title = $"({code.ConvertTo<int>()}){title}" });
        }
        /// <summary>
        /// 警告日志
        /// </summary>
        public void Warn<T>(T code, string[] args, long logTime = 0, LogSource source = LogSource.Operation) where T : Enum
        {
            // Skipped unless the Warn flag is set; the title and content are built as in Debug.
            if ((LogLevel & LogLevel.Warn) == LogLevel.None) { return; }
            var msg = code.FormatResultCodeText(Core.LangCode.zh_CN, args);
            string[] strs = msg.Split(new char[] { '|', '｜' });
            string title = strs.Length > 1 ? strs[0] : "";
            string content = msg.Substring(title.Length == 0 ? 0 : title.Length + 1);
            WriteLog(new LogData { LogLevel = LogLevel.Warn, HostIp = GetInternalIp(false), LogTime = logTime == 0 ? DateTime.Now.ToLongTimeStamp() : logTime, Content = $"警告（{code}）:{title},{content}", LogType = source, Operator = User, Title = $"({code.ConvertTo<int>()}){title}" });
        }
        #endregion
        #region 事件施行重写
        /// <summary>
        /// Debug
        /// </summary>
        protected override void LogDebug<T>(T code, LogSource source, params string[] args)
        {
            // Each override opens a capture of its own around the single entry and commits it
            // straight after.
            BeginCapture("立刻提交Debug日志");
            Debug(code, args, DateTime.Now.ToLongTimeStamp(), source);
            CommitCapture();
        }
        /// <summary>
        /// Info
        /// </summary>
        protected override void LogInfo<T>(T code, LogSource source, params string[] args)
        {
            BeginCapture("立刻提交Info日志");
            Info(code, args, DateTime.Now.ToLongTimeStamp(), source);
            CommitCapture();
        }
        /// <summary>
        /// Warn
        /// </summary>
        protected override void LogWarn<T>(T code, LogSource source, params string[] args)
        {
            BeginCapture("立刻提交Warn日志");
            Warn(code, args, DateTime.Now.ToLongTimeStamp(), source);
            CommitCapture();
        }
        /// <summary>
        /// Error
        /// </summary>
        protected override void LogError<T>(T code, LogSource source, params string[] args)
        {
            // The source argument is forwarded, which overrides Error's System default.
            BeginCapture("立刻提交Error日志");
            Error(code, args, DateTime.Now.ToLongTimeStamp(), source);
            CommitCapture();
        }
        #endregion
        #region 接口实现
        /// <summary>
        /// 写日志
        /// </summary>
        void ILogService.WriteLog(LogData data)
        {
            // The interface call forwards to the private writer, which takes the wider ILogData.
            WriteLog(data);
        }
        /// <summary>
        /// 写日志
        /// </summary>
        private void WriteLog(ILogData data)
        {
            // All serves as a loop here: the lambda always returns true, so every provider gets
            // Write.
            GetAllInnerServices().All(p =>
            {
                p.Write(data);
                return true;
            });
        }
        #endregion
        #region 缓存操作
        /// <summary>
        /// 开始缓存日志
        /// </summary>
        public void BeginCapture(string flagMsg = "")
        {
            // Each capture call is passed to every inner provider; what a capture holds is up to
            // each provider.
            foreach (var item in GetAllInnerServices())
            {
                item.BeginCapture(flagMsg);
            }
        }
        /// <summary>
        /// 取消最后一次缓存日志
        /// </summary>
        public void CancelCapture()
        {
            foreach (var item in GetAllInnerServices())
            {
                item.CancelCapture();
            }
        }
        /// <summary>
        /// 提交最后一次缓存日志
        /// </summary>
        public void CommitCapture()
        {
            // CommitCapture is also what Dispose and the protected LogX overrides call.
            foreach (var item in GetAllInnerServices())
            {
                item.CommitCapture();
            }
        }
        /// <summary>
        /// 克隆
        /// </summary>
        public override object Clone(string sessionId)
        {
            // When the clone is a LogService it starts a capture right away, so its entries stay
            // inside that capture until CommitCapture, which its Dispose also calls.
            var rs = base.Clone(sessionId);
            (rs as LogService)?.BeginCapture();
            return rs;
        }
        #endregion
    }
}
