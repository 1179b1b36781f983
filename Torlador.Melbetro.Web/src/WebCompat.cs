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
        /// 字符串（UTF-8）的MD5摘要，小写十六进制
        /// </summary>
        public static string ToMD5Hash(this string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// 插入到列表头部（Redis LPUSH）
        /// </summary>
        public static void LPush<T>(this Redis.IRedisClientListService list, string key, params T[] values) => list.PushToBeginning(key, values);

        /// <summary>
        /// GridFS 文件：连接键为数据库名，条件为集合名
        /// </summary>
        public static byte[] GetFile(this Mongo.IMongoDbService service, string fileId, string connectionKey, string conditions) => service.GetFile(fileId, connectionKey, conditions);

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
    /// 记录到数据库的日志服务：日志列表（LogController.GetSysLogList）从其数据库会话读取；写入由给定的日志提供者完成
    /// </summary>
    public class DbLogService : LogService
    {
        public IDBSession DbSession { get; private set; }

        public DbLogService(IDBSession dbSession, LogLevel logLevel, params ILogServiceProvider[] providers) : base(logLevel, false, providers)
        {
            DbSession = dbSession;
        }

        /// <summary>
        /// 初始化日志表：在其数据库会话上建立本层的日志表（Developer 插件的 InitialLogDb）
        /// </summary>
        public void InitialTables(Torlador.Melbetro.DBServices.TableExistOperationType operation)
        {
            Torlador.Melbetro.Web.Log.UILogDbService.InitialTable(DbSession, UILogLevelTypes.AllLog, operation);
        }
    }

    /// <summary>
    /// 写入文件的日志服务（logs 目录，文本文件）：会话中未注册日志服务时的默认值
    /// </summary>
    public class FileLogService : LogService
    {
        public FileLogService() : base(LogLevel.ALL, false, new FileLogProvider("logs", LogFileType.Txt)) { }
    }
}
