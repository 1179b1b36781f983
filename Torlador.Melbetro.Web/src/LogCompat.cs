using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;

namespace Torlador.Melbetro.Log
{
    /// <summary>
    /// 日志来源（Web层的分类；写入核心日志时归入 LogSource）
    /// </summary>
    public enum LogSourceType
    {
        [Text("系统")] System = 0,
        [Text("Web应用")] Web,
        [Text("Web运行时")] WebRuntime,
        [Text("站点")] WebSite,
        [Text("基础")] Base,
        [Text("本地")] Local,
        [Text(".NET")] NET,
        [Text("业务逻辑")] BLL,
        [Text("终端用户")] ENDUSER,
        [Text("寄存器")] 寄存器,
        [Text("界面")] UI
    }

    /// <summary>
    /// Web层以文本写日志（核心日志以代码写，文本作为参数）
    /// </summary>
    [MyClass("Web层日志", MyClassAttribute.ClassType.ReturnCode)]
    public enum WebLogCodes
    {
        [Text("{0}")] Message = 0
    }

    public static class LogServiceExtend
    {
        public static LogSource ToLogSource(this LogSourceType type)
        {
            return type == LogSourceType.BLL || type == LogSourceType.ENDUSER ? LogSource.Operation : LogSource.System;
        }

        static string[] Text(string msg, string code)
        {
            return new[] { string.IsNullOrEmpty(code) ? msg : $"({code}){msg}" };
        }

        public static void Info(this ILogService log, string msg, string code, long logTime, LogSourceType source = LogSourceType.System) => log.Info(msg, code, logTime, source.ToLogSource());

        public static void Info(this ILogService log, string msg, string code, long logTime, LogSource source) => log.Info(WebLogCodes.Message, Text(msg, code), logTime, source);

        public static void Warn(this ILogService log, string msg) => log.Warn(msg, "", 0, LogSource.System);

        public static void Warn(this ILogService log, string msg, string code, long logTime, LogSource source) => log.Warn(WebLogCodes.Message, Text(msg, code), logTime, source);

        public static void Debug(this ILogService log, string msg, long logTime, LogSource source) => log.Debug(WebLogCodes.Message, new[] { msg }, logTime, source);

        public static void Error(this ILogService log, ExceptionObject item) => log.Error(WebLogCodes.Message, Text(item.Title + "：" + item.Message, item.Code), item.ErrorTime, item.LogSourceType);

        public static void Error(this ILogService log, string msg, string user, string code, OperationType type = OperationType.Exception, LogSourceType source = LogSourceType.System) => log.Error(WebLogCodes.Message, Text(msg, code), 0, source.ToLogSource());

        /// <summary>
        /// 提交指定标记的捕获（核心日志服务只有一个捕获，标记不再区分）
        /// </summary>
        public static void CommitCapture(this ILogService log, string flagMsg) => log.CommitCapture();
    }
}
