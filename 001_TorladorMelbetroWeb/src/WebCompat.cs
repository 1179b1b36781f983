using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Web;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// The older forms of calls the System.Web layer makes on itself and on the core.
    /// </summary>
    public static class WebCompat
    {
        /// <summary>
        /// 响应结果（不加密）
        /// </summary>
        public static void ResponseData(this HttpContext context, string bizFlag, IResponseResult data, bool apiLogEnable) => context.ResponseData(bizFlag, data, apiLogEnable, null, null);

        /// <summary>
        /// 调用者的类名与方法名（向上第 deep 层调用栈）
        /// </summary>
        public static void GetReference(object caller, out string className, out string methodName, int deep = 2)
        {
            var method = new StackTrace().GetFrame(deep)?.GetMethod();
            className = method?.DeclaringType?.FullName ?? "";
            methodName = method?.Name ?? "";
        }

        /// <summary>
        /// 在日志捕获中调用：开始捕获、调用、提交捕获
        /// </summary>
        public static object InvokeInLog(this ILogService logger, InvokeInLogHandler handler)
        {
            logger.BeginCapture("");
            try
            {
                return handler(logger);
            }
            finally
            {
                logger.CommitCapture();
            }
        }
    }

    /// <summary>
    /// 值转换（核心的对象转换扩展）
    /// </summary>
    public sealed class ValueConverter
    {
        public static ValueConverter New() => new ValueConverter();

        public object ConvertTo(object value, Type targetType, object defaultValue = null) => value.ConvertTo(targetType, defaultValue);

        public T ConvertTo<T>(object value, T defaultValue) => value.ConvertTo<T>(defaultValue);
    }
}

namespace Torlador.Melbetro.Log
{
    /// <summary>
    /// 写入文件的日志服务（logs 目录，文本文件）：会话中未注册日志服务时的默认值
    /// </summary>
    public class FileLogService : LogService
    {
        public FileLogService() : base(LogLevel.ALL, false, new FileLogProvider("logs", LogFileType.Txt)) { }
    }
}
