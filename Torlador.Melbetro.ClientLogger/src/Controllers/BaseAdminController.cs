/*
 * Admin API base for client logs: it reads stored log records and switches which kinds of client
 * log the log service records. GetLogList and GetLog both turn a ClientLogType into an ORM type
 * description, then query through the session taken from the global config. The list query always
 * gets a sort on logtime and a filter on the current project added to it. SetLogLevel and
 * SetPageLogLevel flip bits in two flag masks held by the injected IClientLogService, and they and
 * GetLogLevel answer with the same nine-flag snapshot of both masks.
 */
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.ClientLogger.Entities;
using Torlador.Melbetro.ClientLogger.Models;
using Torlador.Melbetro.ClientLogger.Services;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.ClassModel;
using Torlador.Melbetro.ORM.DBServices;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.ClientLogger.Controllers
{
    /// <summary>
    /// 管理API
    /// </summary>
    public abstract class BaseAdminController: BaseController
    {
        /// <summary>
        /// Resolved from the global config on every access, so each use reads whatever session the
        /// config holds at that moment rather than one captured when the controller was built.
        /// </summary>
        protected override	IDBSession				DbSession		=>	Config.GetConfig().DbSession;
        /// <summary>
        /// 当前使用的终端
        /// </summary>
        protected			RequestTerminal			Terminal		{	get;	private set;	}

        /// <summary>
        /// 初始化终端
        /// </summary>
        /// <returns></returns>
        protected override IRequestTerminal InitialTerminal(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            // Built lazily once per controller instance and reused on later calls; it is made from
            // the client info and IP only, and the service, token and authorization arguments play
            // no part in it.
            if (Terminal==null)
            {
                Terminal		=new RequestTerminal(base.GetClientInfo(), base.GetClientIp());
            }
            return Terminal;
        }

        /// <summary>
        /// 获取日志列表
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="queryArgs"></param>
        /// <returns></returns>
        [ArgumentRule(nameof(logType), "logType", 0, 1000, true)]
        [ArgumentRule("pagesize", "pagesize", 0, 500, false)]
        [ArgumentRule("pageindex", "pageindex", 0, 10000, false)]
        [ArgumentRule("where", "where", typeof(RequestJson[]), false)]
        [ArgumentRule("sort", "sort", typeof(RequestJson[]), false)]
        public object GetLogList(ClientLogType logType, [FromQuery]PagingQueryModel queryArgs)
        {
            IMyType         objType				=null;
            // Maps the requested log kind to its model type; any value without its own case,
            // NotSet included, falls to PageActionLog, so objType is never null after this switch.
            switch (logType)
            {
                case ClientLogType.PageTiming:
                    objType				=MyType.GetType<PageTimingLog>();
                    break;
                case ClientLogType.PageView:
                    objType				=MyType.GetType<PageViewLog>();
                    break;
                case ClientLogType.ClientMemory:
                    objType				=MyType.GetType<ClientMemoryLog>();
                    break;
                case ClientLogType.PageEvent:
                    objType				=MyType.GetType<PageEventLog>();
                    break;
                case ClientLogType.PerformanceEntry:
                    objType				=MyType.GetType<PerformanceEntryLog>();
                    break;
                default:
                    objType				=MyType.GetType<PageActionLog>();
                    break;
            }
            // NotSet is rejected only after the switch has run, and the result from LogError is
            // returned to the caller in place of a page.
            if (logType==ClientLogType.NotSet)
            {
                return	LogError(ResultCode.L102, logType.ToString());
            }

            // The service is fetched here only to confirm it is available; when it is missing the
            // call ends with L602 naming the service type, and the query below never runs.
            ClientLogDbService		writeService		=GetService<ClientLogDbService>();
            if (writeService==null)
            {
                return	LogError(ResultCode.L602, typeof(ClientLogDbService).FullName);
            }

            // Adds a descending sort on logtime to the caller's query options, giving newest
            // entries first.
            queryArgs.AddSort(new RequestJson
            {
                {
                    "name",
                    "logtime"
                },
                {
                    "direction",
                    "desc"
                }
            });

            // Adds an equality filter on ProjectId using the value from ServicesContainer, next to
            // any where clauses the client sent.
            queryArgs.AddWhere(new RequestJson
            {
                {
                    "name",
                    "ProjectId"
                },
                {
                    "op",
                    OperatorType.Equal.ToString()
                },
                {
                    "value",
                    ServicesContainer.ProjectId
                }
            });
            // The same objType drives both the data source and the option conversion, so field
            // names in the sorts and filters are read against the chosen log model.
            return  base.GetPagingJson(new QueryDataSource(DbSession, objType), queryArgs.ConvertToOption(objType), ViewFlag.DefaultViewAndDefaultSaveLoad);
        }

        /// <summary>
        /// 获取一条日志
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        [ArgumentRule("modeltype", "modeltype", 0, 1000, true)]
        [ArgumentRule(nameof(key), "key", 30, 40, true)]
        public object GetLog(ClientLogType logType, string key)
        {
            // Unlike GetLogList, this path logs the error but returns an empty object rather than
            // the LogError result, so the caller receives no error code in the body.
            if (logType==ClientLogType.NotSet)
            {
                LogError(ResultCode.L102, logType.ToString());
                return new {};
            }
            IMyType               objType			=null;
            // Same mapping as in GetLogList: any kind without its own case falls back to
            // PageActionLog.
            switch (logType)
            {
                case ClientLogType.PageTiming:
                    objType				=MyType.GetType<PageTimingLog>();
                    break;
                case ClientLogType.PageView:
                    objType				=MyType.GetType<PageViewLog>();
                    break;
                case ClientLogType.ClientMemory:
                    objType				=MyType.GetType<ClientMemoryLog>();
                    break;
                case ClientLogType.PageEvent:
                    objType				=MyType.GetType<PageEventLog>();
                    break;
                case ClientLogType.PerformanceEntry:
                    objType				=MyType.GetType<PerformanceEntryLog>();
                    break;
                default:
                    objType				=MyType.GetType<PageActionLog>();
                    break;
            }
            // Loads one record by key through the config's session, passing DataOwner along with
            // it.
            return	objType.GetObject(DbSession, DataOwner, key);
        }

        /// <summary>
        /// 设置日志级别
        /// </summary>
        /// <param name="logService"></param>
        /// <param name="logLevel"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        [ArgumentRule(nameof(logLevel), "日志级别【logLevel】",1,50,true)]
        [ArgumentRule(nameof(enable), "启动【enable】", 1, 50, true)]
        public object SetLogLevel([Service]IClientLogService logService, [FromForm]ClientLogType logLevel, [FromForm]bool enable)
        {

            // Enabling ORs the given flags into the mask and disabling clears them with AND NOT,
            // so other bits stay as they were; e.g. a mask of PageView|PageEvent with PageEvent
            // disabled becomes PageView, and a combined logLevel sets or clears several kinds in
            // one call.
            if (enable)
            {
                logService.LogLevel	=logService.LogLevel|logLevel;
            }
            else
            {
                logService.LogLevel	=logService.LogLevel&~logLevel;
            }
            // Reports each kind as on only when all its bits are in the mask, read after the
            // change above, together with the page-level mask, which this call leaves untouched.
            return	new
            {
                isClientMemory			= (logService.LogLevel & ClientLogType.ClientMemory)== ClientLogType.ClientMemory,
                isPageEvent				= (logService.LogLevel & ClientLogType.PageEvent) == ClientLogType.PageEvent,
                isPageTiming			= (logService.LogLevel & ClientLogType.PageTiming) == ClientLogType.PageTiming,
                isPageView				= (logService.LogLevel & ClientLogType.PageView) == ClientLogType.PageView,
                isPerformanceEntry		= (logService.LogLevel & ClientLogType.PerformanceEntry) == ClientLogType.PerformanceEntry,
                isPageError				= (logService.PageLogLevel & PageActionType.Error) == PageActionType.Error,
                isPageWarn				= (logService.PageLogLevel & PageActionType.Warn) == PageActionType.Warn,
                isPageInfo				= (logService.PageLogLevel & PageActionType.Info) == PageActionType.Info,
                isPageDebug				= (logService.PageLogLevel & PageActionType.Debug) == PageActionType.Debug,
            };
        }

        /// <summary>
        /// 设置页面日志级别
        /// </summary>
        /// <param name="logService"></param>
        /// <param name="pageLogLevel"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        [ArgumentRule(nameof(pageLogLevel), "日志级别【pageLogLevel】",1,50,true)]
        [ArgumentRule(nameof(enable), "启动【enable】", 1, 50, true)]
        public object SetPageLogLevel([Service]IClientLogService logService, [FromForm]PageActionType pageLogLevel, [FromForm]bool enable)
        {

            // Same set/clear logic as SetLogLevel, applied to the PageActionType mask; e.g.
            // enabling Warn on a mask of Error gives Error|Warn.
            if (enable)
            {
                logService.PageLogLevel	=logService.PageLogLevel|pageLogLevel;
            }
            else
            {
                logService.PageLogLevel	=logService.PageLogLevel&~pageLogLevel;
            }
            // Same nine-flag snapshot as SetLogLevel, so both setters and GetLogLevel return one
            // shape.
            return	new
            {
                isClientMemory			= (logService.LogLevel & ClientLogType.ClientMemory)== ClientLogType.ClientMemory,
                isPageEvent				= (logService.LogLevel & ClientLogType.PageEvent) == ClientLogType.PageEvent,
                isPageTiming			= (logService.LogLevel & ClientLogType.PageTiming) == ClientLogType.PageTiming,
                isPageView				= (logService.LogLevel & ClientLogType.PageView) == ClientLogType.PageView,
                isPerformanceEntry		= (logService.LogLevel & ClientLogType.PerformanceEntry) == ClientLogType.PerformanceEntry,
                isPageError				= (logService.PageLogLevel & PageActionType.Error) == PageActionType.Error,
                isPageWarn				= (logService.PageLogLevel & PageActionType.Warn) == PageActionType.Warn,
                isPageInfo				= (logService.PageLogLevel & PageActionType.Info) == PageActionType.Info,
                isPageDebug				= (logService.PageLogLevel & PageActionType.Debug) == PageActionType.Debug,
            };
        }

        /// <summary>
        /// 获取日志级别
        /// </summary>
        /// <param name="logService"></param>
        /// <returns></returns>
        public object GetLogLevel([Service]IClientLogService logService)
        {
            // Read-only: reports the current state of both masks without changing either.
            return	new
            {
                isClientMemory			= (logService.LogLevel & ClientLogType.ClientMemory)== ClientLogType.ClientMemory,
                isPageEvent				= (logService.LogLevel & ClientLogType.PageEvent) == ClientLogType.PageEvent,
                isPageTiming			= (logService.LogLevel & ClientLogType.PageTiming) == ClientLogType.PageTiming,
                isPageView				= (logService.LogLevel & ClientLogType.PageView) == ClientLogType.PageView,
                isPerformanceEntry		= (logService.LogLevel & ClientLogType.PerformanceEntry) == ClientLogType.PerformanceEntry,
                isPageError				= (logService.PageLogLevel & PageActionType.Error) == PageActionType.Error,
                isPageWarn				= (logService.PageLogLevel & PageActionType.Warn) == PageActionType.Warn,
                isPageInfo				= (logService.PageLogLevel & PageActionType.Info) == PageActionType.Info,
                isPageDebug				= (logService.PageLogLevel & PageActionType.Debug) == PageActionType.Debug,
            };
        }
    }
}
