/*
 * Admin endpoints that read and change the logging switches held by the injected
 * IClientLogService. LogLevel is a ClientLogType bit set for client log kinds, and PageLogLevel is
 * a PageLogType bit set for page log severities. The two setters turn bits on or off in one of
 * these sets. All three methods then return the same snapshot of both sets as named booleans, so a
 * client can refresh its whole view from any response. Changes are stored on the service object,
 * not on the controller.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ClientLogger.Services;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Torlador.Melbetro.ClientLogger.Controllers
{
    public partial class AdminController
    {
        /// <summary>
        /// 设置后台日志输出级别
        /// </summary>
        /// <param name="logLevel">日志级别</param>
        /// <param name="enable">    启用日志 </param>
        /// <returns></returns>
        [ArgumentRule("logLevel", "日志级别【logLevel】", 1, 50, true)]
        [ArgumentRule("enable", "启动【enable】", 1, 50, true)]
        public object SetLogLevel([Torlador.Melbetro.WebApi.Service] Torlador.Melbetro.ClientLogger.Core.IClientLogService logService, [FromForm] ClientLogType logLevel, [FromForm] bool enable)
        {
            // With enable true, the given bits are ORed in and the other bits are left untouched.
            // For example, with LogLevel = PageView | PageEvent, enabling ClientMemory gives
            // PageView | PageEvent | ClientMemory.
            if (enable)
            {
                logService.LogLevel = logService.LogLevel | logLevel;
            }
            else
            {
                // Disabling ANDs with the complement, which clears only the bits in logLevel. From
                // PageView | PageEvent, disabling PageEvent leaves PageView. A combined value
                // clears every bit it contains.
                logService.LogLevel = logService.LogLevel & ~logLevel;
            }
            // Each flag reads true only when all of its bits are set. The snapshot covers five
            // ClientLogType flags, without PageAction, and the four PageLogType severities: Error,
            // Warn, Info and Debug.
            return new
            {
                ClientMemory = (logService.LogLevel & ClientLogType.ClientMemory) == ClientLogType.ClientMemory,
                PageEvent = (logService.LogLevel & ClientLogType.PageEvent) == ClientLogType.PageEvent,
                PageTiming = (logService.LogLevel & ClientLogType.PageTiming) == ClientLogType.PageTiming,
                PageView = (logService.LogLevel & ClientLogType.PageView) == ClientLogType.PageView,
                PerformanceEntry = (logService.LogLevel & ClientLogType.PerformanceEntry) == ClientLogType.PerformanceEntry,
                Error = (logService.PageLogLevel & PageLogType.Error) == PageLogType.Error,
                Warn = (logService.PageLogLevel & PageLogType.Warn) == PageLogType.Warn,
                Info = (logService.PageLogLevel & PageLogType.Info) == PageLogType.Info,
                Debug = (logService.PageLogLevel & PageLogType.Debug) == PageLogType.Debug
            };
        }

        /// <summary>
        /// 设置页面日志输出级别
        /// </summary>
        /// <param name="pageLogLevel">日志级别</param>
        /// <param name="enable">    启用日志 </param>
        /// <returns></returns>
        [ArgumentRule("pageLogLevel", "日志级别【pageLogLevel】", 1, 50, true)]
        [ArgumentRule("enable", "启动【enable】", 1, 50, true)]
        public object SetPageLogLevel([Torlador.Melbetro.WebApi.Service] Torlador.Melbetro.ClientLogger.Core.IClientLogService logService, [FromForm] PageLogType pageLogLevel, [FromForm] bool enable)
        {
            // This uses the same on/off bit logic as SetLogLevel, applied to PageLogLevel.
            // LogLevel is read but never changed here.
            if (enable)
            {
                logService.PageLogLevel = logService.PageLogLevel | pageLogLevel;
            }
            else
            {
                logService.PageLogLevel = logService.PageLogLevel & ~pageLogLevel;
            }
            // The snapshot has the same shape as in SetLogLevel, so either setter reports the full
            // current state of both sets.
            return new
            {
                ClientMemory = (logService.LogLevel & ClientLogType.ClientMemory) == ClientLogType.ClientMemory,
                PageEvent = (logService.LogLevel & ClientLogType.PageEvent) == ClientLogType.PageEvent,
                PageTiming = (logService.LogLevel & ClientLogType.PageTiming) == ClientLogType.PageTiming,
                PageView = (logService.LogLevel & ClientLogType.PageView) == ClientLogType.PageView,
                PerformanceEntry = (logService.LogLevel & ClientLogType.PerformanceEntry) == ClientLogType.PerformanceEntry,
                Error = (logService.PageLogLevel & PageLogType.Error) == PageLogType.Error,
                Warn = (logService.PageLogLevel & PageLogType.Warn) == PageLogType.Warn,
                Info = (logService.PageLogLevel & PageLogType.Info) == PageLogType.Info,
                Debug = (logService.PageLogLevel & PageLogType.Debug) == PageLogType.Debug
            };
        }

        /// <summary>
        /// 获取日志输出级别
        /// </summary>
        /// <returns></returns>
        public object GetLogLevel([Torlador.Melbetro.WebApi.Service] Torlador.Melbetro.ClientLogger.Core.IClientLogService logService)
        {
            // This method is read-only. It builds the same snapshot from the service's current
            // values without changing them.
            return new
            {
                ClientMemory = (logService.LogLevel & ClientLogType.ClientMemory) == ClientLogType.ClientMemory,
                PageEvent = (logService.LogLevel & ClientLogType.PageEvent) == ClientLogType.PageEvent,
                PageTiming = (logService.LogLevel & ClientLogType.PageTiming) == ClientLogType.PageTiming,
                PageView = (logService.LogLevel & ClientLogType.PageView) == ClientLogType.PageView,
                PerformanceEntry = (logService.LogLevel & ClientLogType.PerformanceEntry) == ClientLogType.PerformanceEntry,
                Error = (logService.PageLogLevel & PageLogType.Error) == PageLogType.Error,
                Warn = (logService.PageLogLevel & PageLogType.Warn) == PageLogType.Warn,
                Info = (logService.PageLogLevel & PageLogType.Info) == PageLogType.Info,
                Debug = (logService.PageLogLevel & PageLogType.Debug) == PageLogType.Debug
            };
        }


    }
}
