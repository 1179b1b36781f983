/*
 * Exposes public HTTP endpoints through which browser clients submit page logs, page views,
 * events, timings, memory samples and performance entries, along with endpoints that list stored
 * logs, read one log, and switch log kinds and page log levels on or off. Each submission endpoint
 * builds client info from the request and hands it to LogSaveThreadAsync, which writes every item
 * to IClientLogService on a pool thread between BeginCapture and CommitCapture while the request
 * gets its reply. The level endpoints change the LogLevel and PageLogLevel flags on the injected
 * service and reply with the same nine booleans. The reading endpoints map ClientLogType to an
 * entity type and query DbSession, which is fetched from Config on every access.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.ClientLogger.Entities;
using Torlador.Melbetro.ClientLogger.Models;
using Torlador.Melbetro.ClientLogger.Services;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.DBServices;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.ClientLogger.Controllers
{
    // the older name of the page log levels
    using PageLogType = Torlador.Melbetro.ClientLogger.Core.PageActionType;

    /// <summary>
    /// 前端日志服务
    /// </summary>
    [ControllerRoute(ApiAccessLevel.Public)]
    public class ClientLogController : BaseController
    {
        /// <summary>
        /// 数据库访问
        /// </summary>
        protected override IDBSession DbSession { get => Config.GetConfig().DbSession; }

        /// <summary>
        /// 请求终端信息
        /// </summary>
        protected RequestTerminal Terminal { get; private set; }

        /// <summary>
        /// 请求终端信息
        /// </summary>
        protected override IRequestTerminal InitialTerminal(IApiService apiService)
        {
            // The terminal is built once per controller instance from GetClientInfo and
            // GetClientIp; later calls return the same object.
            if (Terminal == null)
            {
                Terminal = new RequestTerminal(GetClientInfo(), GetClientIp());
            }
            return Terminal;
        }
        /// <summary>
        /// 获取日志列表
        /// </summary>
        /// <param name="queryArgs">查询参数</param>
        [ArgumentRule("logType", "logType", 0, 1000, true)]
        [ArgumentRule("pagesize", "pagesize", 0, 500)]
        [ArgumentRule("pageindex", "pageindex", 0, 10000)]
        [ArgumentRule("where", "where", typeof(RequestJson[]))]
        [ArgumentRule("sort", "sort", typeof(RequestJson[]))]
        [HttpGetService("{logType}", "获取日志列表数据")]
        public object GetLogList(ClientLogType logType, [FromQuery] PagingQueryModel queryArgs)
        {
            // The ClientLogType value selects the mapped entity whose table is queried; any value
            // not listed falls through to PageActionLog, so the NULL check below has to reject NULL
            // explicitly.
            IMyType my = null;
            switch (logType)
            {
                case ClientLogType.PageTiming:
                    my = MyType.GetType<PageTimingLog>();
                    break;
                case ClientLogType.PageEvent:
                    my = MyType.GetType<PageEventLog>();
                    break;
                case ClientLogType.PageView:
                    my = MyType.GetType<PageViewLog>();
                    break;
                case ClientLogType.ClientMemory:
                    my = MyType.GetType<ClientMemoryLog>();
                    break;
                case ClientLogType.PerformanceEntry:
                    my = MyType.GetType<PerformanceEntryLog>();
                    break;
                case ClientLogType.PageLog:
                default:
                    my = MyType.GetType<PageActionLog>();
                    break;
            }

            // Runs after the switch, so a NULL type is rejected only here; without it the request
            // would list PageActionLog rows.
            if (logType == ClientLogType.NULL)
            {
                // Whatever LogError returns becomes the reply, so the caller gets the L102 result
                // instead of rows.
                return LogError(ResultCode.L102, logType.ToString());
            }

            // The service instance is only checked for presence; the query below goes through
            // DbSession and QueryDataSource, not through this service.
            if (GetService<ClientLogDbService>() == null)
            {
                return LogError(ResultCode.L602, typeof(ClientLogDbService).FullName);
            }

            // The logtime-descending sort and the ProjectId equality filter are added next to the
            // client's own sort and where entries. The filter limits the listing to the project
            // set in ServicesContainer.
            queryArgs.AddSort(new RequestJson { { "name", "logtime" }, { "direction", "desc" } });
            queryArgs.AddWhere(new RequestJson { { "name", "ProjectId" }, { "op", OperatorType.Equal.ToString() }, { "value", ServicesContainer.ProjectId } });
            // The rows carry the fields of the default view and the saved fields.
            return GetPagingJson(
                new QueryDataSource(DbSession, my),
                queryArgs.ConvertToOption(my),
                ORM.ClassModel.ViewFlag.DefaultViewAndDefaultSaveLoad);
        }

        /// <summary>
        /// 获取日志详情对象
        /// </summary>
        /// <param name="logType">日志类型</param>
        /// <param name="key">日志记录主键</param>
        [ArgumentRule("modeltype", "modeltype", 0, 1000, true)]
        [ArgumentRule("key", "key", 30, 40, true)]
        [HttpGetService("{logType}", "获取日志详细信息")]
        public object GetLog(ClientLogType logType, string key)
        {
            // GetLog rejects NULL before the type mapping. The reply is an empty object, and the
            // result of LogError is not returned to the caller.
            if (logType == ClientLogType.NULL)
            {
                LogError(ResultCode.L102, logType.ToString());
                return new { };
            }
            IMyType my = null;
            // Same mapping as in GetLogList: unlisted types read from the PageActionLog table.
            switch (logType)
            {
                case ClientLogType.PageTiming:
                    my = MyType.GetType<PageTimingLog>();
                    break;
                case ClientLogType.PageEvent:
                    my = MyType.GetType<PageEventLog>();
                    break;
                case ClientLogType.PageView:
                    my = MyType.GetType<PageViewLog>();
                    break;
                case ClientLogType.ClientMemory:
                    my = MyType.GetType<ClientMemoryLog>();
                    break;
                case ClientLogType.PerformanceEntry:
                    my = MyType.GetType<PerformanceEntryLog>();
                    break;
                case ClientLogType.PageLog:
                default:
                    my = MyType.GetType<PageActionLog>();
                    break;
            }
            // GetObject loads the single row of the mapped entity by its key, and DataOwner is
            // passed along with the session.
            return my.GetObject(DbSession, DataOwner, key);
        }

        /// <summary>
        /// 设置前端日志类型
        /// </summary>
        /// <param name="enable">需要设置成的状态</param>
        [ArgumentRule("logLevel", "日志级别【logLevel】", 1, 50, true)]
        [ArgumentRule("enable", "启动【enable】", 1, 50, true)]
        [HttpPostService("启动或关闭指定级别UI日志(系统重启后失效)")]
        public object SetLogLevel([ServiceAttribute] IClientLogService logService, [FromForm] ClientLogType logLevel, [FromForm] bool enable)
        {
            // ClientLogType is combined as bit flags: OR sets the given bits and AND NOT clears
            // them. Example: LogLevel = PageEvent|PageView, logLevel = PageView, enable = false
            // leaves PageEvent only. A value with several bits switches several kinds in one call.
            if (enable)
            {
                logService.LogLevel |= logLevel;
            }
            else
            {
                logService.LogLevel &= ~logLevel;
            }
            // The reply reflects the state after the change. Each flag reads true only when all of
            // its bits are set, so a kind that shares bits with another would not read true on a
            // partial match.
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
                Debug = (logService.PageLogLevel & PageLogType.Debug) == PageLogType.Debug,
            };
        }

        /// <summary>
        /// 设置页面日志类型
        /// </summary>
        /// <param name="enable">需要设置成的状态</param>
        [ArgumentRule("pageLogLevel", "日志级别【pageLogLevel】", 1, 50, true)]
        [ArgumentRule("enable", "启动【enable】", 1, 50, true)]
        [HttpPostService("启动或关闭指定级别UI日志(系统重启后失效)")]
        public object SetPageLogLevel([ServiceAttribute] IClientLogService logService, [FromForm] PageLogType pageLogLevel, [FromForm] bool enable)
        {
            // Same set and clear rule as SetLogLevel, applied to the page log levels (Error, Warn,
            // Info, Debug) instead of the log kinds.
            if (enable)
            {
                logService.PageLogLevel |= pageLogLevel;
            }
            else
            {
                logService.PageLogLevel &= ~pageLogLevel;
            }
            // The reply has the same nine fields as SetLogLevel and GetLogLevel, so a client can
            // read either response in the same way.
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
                Debug = (logService.PageLogLevel & PageLogType.Debug) == PageLogType.Debug,
            };
        }

        /// <summary>
        /// 获取当前启用的详细日志类型
        /// </summary>
        [HttpGetService("获取日志等级开启状态")]
        public object GetLogLevel([ServiceAttribute] IClientLogService logService)
        {
            // Reads both flag sets without changing them and uses the same field layout as the two
            // setters.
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
                Debug = (logService.PageLogLevel & PageLogType.Debug) == PageLogType.Debug,
            };
        }

        /// <summary>
        /// 添加调试日志
        /// </summary>
        [ArgumentRule("logTime", "日志发生时间(logTime)", typeof(long), true)]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容(logData)", typeof(RequestJson[]), true)]
        [HttpPostService("添加调试日志")]
        public object Debug([FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            // Client info is taken from the request and the access token. PageLog with Debug sends
            // each logData item to the service's Debug method, and the empty reply is sent without
            // waiting for the save.
            var info = HttpContext.Request.GetClientInfo(GetAccessToken());
            LogSaveThreadAsync(info, logTime, user, ClientLogType.PageLog, PageLogType.Debug, logData);
            return new { };
        }

        /// <summary>
        /// 添加信息日志
        /// </summary>
        [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
        [HttpPostService("添加信息日志")]
        public object Info([FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            // Same path as Debug, except that each item is written through the service's Info
            // method.
            var info = HttpContext.Request.GetClientInfo(GetAccessToken());
            LogSaveThreadAsync(info, logTime, user, ClientLogType.PageLog, PageLogType.Info, logData);
            return new { };
        }

        /// <summary>
        /// 添加警告日志
        /// </summary>
        [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
        [HttpPostService("添加警告日志")]
        public object Warn([FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            // Same path as Debug, except that each item is written through the service's Warn
            // method.
            var info = HttpContext.Request.GetClientInfo(GetAccessToken());
            LogSaveThreadAsync(info, logTime, user, ClientLogType.PageLog, PageLogType.Warn, logData);
            return new { };
        }

        /// <summary>
        /// 添加错误日志
        /// </summary>
        [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
        [HttpPostService("添加错误日志")]
        public object Error([FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            // Same path as Debug, except that each item is written through the service's Error
            // method.
            var info = HttpContext.Request.GetClientInfo(GetAccessToken());
            LogSaveThreadAsync(info, logTime, user, ClientLogType.PageLog, PageLogType.Error, logData);
            return new { };
        }

        /// <summary>
        /// 页面访问
        /// </summary>
        [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
        [HttpPostService("页面访问")]
        public object PageView([FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            // The page level None is ignored here, because the save loop reads pageLogType only
            // for the PageLog kind; each item goes to the service's PageView method.
            var info = HttpContext.Request.GetClientInfo(GetAccessToken());
            LogSaveThreadAsync(info, logTime, user, ClientLogType.PageView, PageLogType.None, logData);
            return new { };
        }

        /// <summary>
        /// 页面事件
        /// </summary>
        [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
        [HttpPostService("页面事件")]
        public object PageEvent([FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            // Each item goes to the service's PageEvent method; the None page level has no effect
            // for this kind.
            var info = HttpContext.Request.GetClientInfo(GetAccessToken());
            LogSaveThreadAsync(info, logTime, user, ClientLogType.PageEvent, PageLogType.None, logData);
            return new { };
        }

        /// <summary>
        /// 页面计时
        /// </summary>
        [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson), true)]
        [HttpPostService("页面计时")]
        public object PageTiming([FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson logData)
        {
            // Unlike the other endpoints, logData here is a single RequestJson. The params
            // parameter of LogSaveThreadAsync wraps it in a one-element array, so exactly one
            // PageTiming entry is written.
            var info = HttpContext.Request.GetClientInfo(GetAccessToken());
            LogSaveThreadAsync(info, logTime, user, ClientLogType.PageTiming, PageLogType.None, logData);
            return new { };
        }

        /// <summary>
        /// 客户端内存
        /// </summary>
        [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
        [HttpPostService("客户端内存")]
        public object PageMemory([FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            // The ClientMemory kind routes each item to the service's PageMemory method.
            var info = HttpContext.Request.GetClientInfo(GetAccessToken());
            LogSaveThreadAsync(info, logTime, user, ClientLogType.ClientMemory, PageLogType.None, logData);
            return new object();
        }

        /// <summary>
        /// 页面加载性能
        /// </summary>
        [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
        [HttpPostService("页面加载性能")]
        public object PageEntry([FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            // The PerformanceEntry kind routes each item to the service's PageEntry method.
            var info = HttpContext.Request.GetClientInfo(GetAccessToken());
            LogSaveThreadAsync(info, logTime, user, ClientLogType.PerformanceEntry, PageLogType.None, logData);
            return new { };
        }

        /// <summary>
        /// 日志聚合入口
        /// </summary>
        [ArgumentRule("___api", "类型", typeof(ClientLogType), true)]
        [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
        [HttpPostService("日志聚合入口")]
        public object Log(ClientLogType ___api, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData, [FromForm] PageLogType pageLogType = PageLogType.None)
        {
            // ___api picks the log kind for the whole batch. pageLogType defaults to None, so a
            // PageLog batch sent without a page level reaches the save loop and writes nothing.
            var info = HttpContext.Request.GetClientInfo(GetAccessToken());
            switch (___api)
            {
                // Only NULL is rejected here, with L501 and the raw request data. Any other value
                // that no case matches goes on to the save loop, where its default branch logs
                // L501 once per item.
                case ClientLogType.NULL:
                    LogError(ResultCode.L501, "UILogLevelTypes", HttpContext.Request.GetRequestData().ToString(), info.URL);
                    return new { Message = "NOT SUPPlIED API TYPE" };
            }
            // Each item is written to the console before saving, so every aggregated submission is
            // echoed there whatever kind it is.
            foreach (var item in logData)
            {
                Console.WriteLine(item.ToString());
            }
            LogSaveThreadAsync(info, logTime, user, ___api, pageLogType, logData);
            return new { };
        }

        /// <summary>
        /// 异步保存日志
        /// </summary>
        /// <param name="info">客户端请求信息</param>
        /// <param name="logTime">记录日志时间</param>
        /// <param name="user">用户</param>
        /// <param name="logType">日志类型</param>
        /// <param name="pageLogType">页面日志类型</param>
        /// <param name="logs">日志对象</param>
        private async void LogSaveThreadAsync(IRequestClientInfo info, long logTime, string user, ClientLogType logType, PageLogType pageLogType, params RequestJson[] logs)
        {
            // A null or empty batch returns before the service lookup, so BeginCapture and
            // CommitCapture are never called for it.
            if (logs == null || logs.Length == 0)
            {
                return;
            }
            // The service is resolved on the request thread before Task.Run. If it is missing,
            // L601 is logged and no work is queued.
            var clientLogSvr = GetService<IClientLogService>();
            if (clientLogSvr == null)
            {
                LogError(ResultCode.L601, typeof(IClientLogService).FullName);
                return;
            }
            // Callers do not await this method. Once Task.Run is awaited, control goes back to the
            // endpoint, which replies while the loop below is still running on a pool thread.
            await Task.Run(async () =>
            {
                try
                {
                    // BeginCapture is called before the writes, and CommitCapture(2000) is called
                    // after them, so every entry of this batch falls within one capture.
                    clientLogSvr.BeginCapture();
                    foreach (var item in logs)
                    {
                        // logType is the same for every item, so each pass takes the same branch.
                        // The null and zero arguments fill the service's leading parameters, which
                        // this controller does not supply.
                        switch (logType)
                        {
                            case ClientLogType.PageLog:
                                switch (pageLogType)
                                {
                                    // PageLog with None, or with any level not listed below,
                                    // writes nothing for the item and moves on to the next one.
                                    case PageLogType.None:
                                        break;
                                    case PageLogType.Debug:
                                        clientLogSvr.Debug(null, null, null, null, 0, 0, null, logTime, user, info, item);
                                        break;
                                    case PageLogType.Info:
                                        clientLogSvr.Info(null, null, null, null, 0, 0, null, logTime, user, info, item);
                                        break;
                                    case PageLogType.Warn:
                                        clientLogSvr.Warn(null, null, null, null, 0, 0, null, logTime, user, info, item);
                                        break;
                                    case PageLogType.Error:
                                        clientLogSvr.Error(null, null, null, null, 0, 0, null, logTime, user, info, item);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case ClientLogType.ClientMemory:
                                clientLogSvr.PageMemory(null, null, null, null, 0, 0, null, logTime, user, info, item);
                                break;
                            case ClientLogType.PageEvent:
                                clientLogSvr.PageEvent(null, null, null, null, 0, 0, null, logTime, user, info, item);
                                break;
                            case ClientLogType.PageTiming:
                                clientLogSvr.PageTiming(null, null, null, null, 0, 0, null, logTime, user, info, item);
                                break;
                            case ClientLogType.PageView:
                                clientLogSvr.PageView(null, null, null, null, 0, 0, null, logTime, user, info, item);
                                break;
                            case ClientLogType.PerformanceEntry:
                                clientLogSvr.PageEntry(null, null, null, null, 0, 0, null, logTime, user, info, item);
                                break;
                            default:
                                // A kind that no case matches is logged with L501, the item text
                                // and the client URL, and the loop carries on with the next item.
                                LogError(ResultCode.L501, "UILogLevelTypes", item.ToString(), info.URL);
                                break;
                        }

                    }
                }
                catch (System.Exception ex)
                {
                    // An exception from any item ends the loop, so the remaining items are
                    // skipped. The error is only printed, and CommitCapture below still runs.
                    Console.WriteLine("LogSaveThreadAsync=>" + ex);
                }
                try
                {
                    // Commit is kept in its own try so that a commit failure is logged with code L208
                    // instead of being lost (straight to the log service: the request has ended, so
                    // LogError's reply would read a finished HttpContext); 2000 is passed unchanged.
                    clientLogSvr.CommitCapture(2000);
                }
                catch (System.Exception ex)
                {
                    // The timestamp comes from DateTime.Now converted by ToLongTimeStamp, and the
                    // entry is tagged LogSource.System.
                    ServicesContainer.GetService<ILogService>()?.Error(ResultCode.L208, new[] { ex.Message }, DateTime.Now.ToLongTimeStamp(), LogSource.System);
                }
                // The client's session id is passed to HandleExceptionAsync together with Handle,
                // which receives any collected exceptions.
                var act = info.SessionId;
                await HttpContext.HandleExceptionAsync(Handle, act);
            });
        }

        /// <summary>
        /// 客户端日志接口发生异常处理程序
        /// </summary>
        /// <param name="list"></param>
        private ExceptionHandleResult Handle(ExceptionObject[] list)
        {
            // Each collected exception is printed with a local timestamp in yyyy-MM-dd HH:mm:ss
            // form. The result is then built with true and a null second argument, whatever the
            // list held, including an empty one.
            foreach (var item in list)
            {
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "-ClientLogApi异常：" + item.Message);
            }
            return new ExceptionHandleResult(true, null);
        }
    }
}
