/*
 * Turns a batch of exception records into log entries and one combined result, with all the
 * logging done inside a log capture named "Exception". Do walks the records in order and formats
 * each one into a numbered message. The record's operation type chooses the log level and decides
 * whether the message joins the returned text. For Continue, Break and the default case it calls
 * the overridable DoSomeOne hook; the first non-null hook result stops the loop and is returned in
 * place of the collected text. LifeScope reports ServiceProxcy.Sington, and GetService resolves
 * other services from the shared container under this service's User.
 */
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Core.Plugin;
using Torlador.Melbetro.Log;
using System.Text;

namespace Torlador.Melbetro.Web
{
    public class ExceptionHandleService : BaseService, IExceptionHandleService
    {
        /// <summary>
        /// 服务类型
        /// </summary>
        public override ServiceProxcy LifeScope
        {
            get
            {
                return ServiceProxcy.Sington;
            }
        }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public ExceptionHandleService(bool isDebug = false) : base(isDebug)
        {
        }

        /// <summary>
        /// 处理异常
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public ExceptionHandleResult Do(params ExceptionObject[] list)
        {
            // Read once, so every record in this call is formatted under the same debug setting.
            var tmpDebugMode = IsDebug;
            var tmpLogger = GetService<ILogService>();
            // An empty list, or no log service, returns ExceptionHandleResult(false, null) before
            // any capture begins, so nothing is logged.
            if (list.Length == 0 || tmpLogger == null)
            {
                return new ExceptionHandleResult(false, null);
            }
            int tmpLoopIndex = 0;
            var tmpSB = new StringBuilder();
            ExceptionHandleResult result = null;
            // BeginCapture and CommitCapture use the same name and bracket the loop; a hook result
            // that breaks out of the loop still reaches the commit below.
            tmpLogger.BeginCapture("Exception");
            foreach (var item in list)
            {
                // Numbering starts at 1: the third record's message begins with
                // "3-(code)title[time]:".
                tmpLoopIndex++;
                // Outside debug mode a system error's body is replaced by a fixed text that points
                // to the log, and the full item reaches the log through Error(item) in the
                // branches that call it.
                string tmpItemMessage = string.Format("{0}-({1}){2}[{3}]:\r\n{4}\r\n",
                    tmpLoopIndex,
                    item.Code,
                    item.Title,
                    item.ErrorTimeString,
                    item.IsSystem && !tmpDebugMode ? "查看日志详情" : item.Message);
                // Only Log, Continue, Break and the default case append to the text returned to
                // the caller; Code, Warn, Debug and Throw are only logged.
                switch (item.OperationType)
                {
                    case OperationType.Log://写日志
                        tmpSB.Append(tmpItemMessage);
                        // A system error logs the whole item; any other record logs the formatted
                        // message at warning level.
                        if (item.IsSystem)
                        {
                            tmpLogger.Error(item);
                        }
                        else
                        {
                            tmpLogger.Warn(tmpItemMessage, item.Code, item.ErrorTime, item.LogSourceType);
                        }
                        break;
                    case OperationType.Code://返回代码
                        tmpLogger.Info(tmpItemMessage, item.Code, item.ErrorTime, item.LogSourceType);
                        break;
                    case OperationType.Warn://警告
                        tmpLogger.Warn(tmpItemMessage, item.Code, item.ErrorTime, item.LogSourceType);
                        break;
                    case OperationType.Debug://使用Debug级别记录异常
                        tmpLogger.Debug(tmpItemMessage, item.ErrorTime, item.LogSourceType);
                        break;
                    case OperationType.Throw://抛出异常
                        tmpLogger.Error(item);
                        break;
                    case OperationType.Continue://继续运行
                        tmpSB.Append(tmpItemMessage);
                        tmpLogger.Info(tmpItemMessage, item.Code, item.ErrorTime, item.LogSourceType);
                        // A non-null hook result ends the loop after this record.
                        result = DoSomeOne(item);
                        break;
                    case OperationType.Break://中断操作
                        tmpSB.Append(tmpItemMessage);
                        tmpLogger.Warn(tmpItemMessage, item.Code, item.ErrorTime, item.LogSourceType);
                        result = DoSomeOne(item);
                        break;
                    default://默认为End//中断操作
                        tmpSB.Append(tmpItemMessage);
                        tmpLogger.Error(item);
                        result = DoSomeOne(item);
                        break;
                }
                // Records after the one whose hook returned a result are neither formatted nor
                // logged, though the count logged below still uses the full list length.
                if (result != null)
                    break;
            }
            tmpLogger.Info("系统共处理异常" + list.Length + "个。", "", 0, LogSourceType.System);
            tmpLogger.CommitCapture("Exception");
            if (result != null)
                return result;
            // With no hook result, the first argument is true when any text was collected and the
            // DataResult flag is true only when none was: three Warn records give (false,
            // DataResult(true, "")).
            return new ExceptionHandleResult(tmpSB.Length > 0, new DataResult(tmpSB.Length == 0, tmpSB.ToString()));
        }

        /// <summary>
        /// 自行处理
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public virtual ExceptionHandleResult DoSomeOne(ExceptionObject exception)
        {
            // Returns null here, so the base class never stops the loop in Do; a subclass that
            // returns a result ends processing and replaces the collected text.
            return null;
        }

        /// <summary>
        /// 获取服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public T GetService<T>(T defaultValue = default(T)) where T : IService
        {
            // Resolves from the shared container, passing defaultValue and this service's User.
            return ServicesContainer.GetService<T>(defaultValue, user: User);
        }
    }
}
