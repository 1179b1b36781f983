/*
 * Admin endpoints for reading stored client logs. A ClientLogType picks the log model class, and
 * that class drives either a paged query or a lookup of one record by key. The paged list first
 * checks that ClientLogDbService is registered. It then adds newest-first ordering and a filter on
 * the current project before calling GetPagingJson. The single lookup reads the record through the
 * controller's DbSession.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.ClientLogger.Models;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.ORM.ClassModel;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.ClientLogger.Services;

namespace Torlador.Melbetro.ClientLogger.Controllers
{
    public partial class AdminController
    {
        /// <summary>
        /// 获取日志信息列表（分页）
        /// </summary>
        /// <param name="logType">日志类型</param>
        /// <param name="queryArgs">分页信息</param>
        /// <returns></returns>
        [ArgumentRule("logType", "logType", 0, 1000, true)]
        [ArgumentRule("pagesize", "pagesize", 0, 500, false)]
        [ArgumentRule("pageindex", "pageindex", 0, 10000, false)]
        [ArgumentRule("where", "where", typeof(RequestJson[]), false)]
        [ArgumentRule("sort", "sort", typeof(RequestJson[]), false)]
        public object GetLogList(ClientLogType logType, [FromQuery] PagingQueryModel queryArgs)
        {
            // Each known log type maps to its own model class. Any other value, including
            // ClientLogType.NULL, falls to the default branch and gets PageActionLog.
            IMyType modelType = null;
            switch (logType)
            {
                case ClientLogType.PageTiming:
                    modelType = MyType.GetType<PageTimingLog>(false);
                    break;
                case ClientLogType.PageView:
                    modelType = MyType.GetType<PageViewLog>(false);
                    break;
                case ClientLogType.ClientMemory:
                    modelType = MyType.GetType<ClientMemoryLog>(false);
                    break;
                case ClientLogType.PageEvent:
                    modelType = MyType.GetType<PageEventLog>(false);
                    break;
                case ClientLogType.PageAction:
                    modelType = MyType.GetType<PageActionLog>(false);
                    break;
                case ClientLogType.PerformanceEntry:
                    modelType = MyType.GetType<PerformanceEntryLog>(false);
                    break;
                default:
                    modelType = MyType.GetType<PageActionLog>(false);
                    break;
            }
            // NULL is rejected only after the switch, so the default mapping made for it is never
            // queried. The result of LogError becomes the response.
            if (logType == ClientLogType.NULL)
                return LogError(ResultCode.L102, new string[] { logType.ToString() });

            // Listing needs the log database service to be registered. Without it, the request
            // ends with L602 and the missing service's type name.
            if(GetService<ClientLogDbService>() == null)
                return LogError(ResultCode.L602, new string[] { typeof(ClientLogDbService).FullName });

            // Ordering by logtime descending is added on every call, in addition to any sort the
            // caller sent, so a request with no sort still gets the newest entries first.
            queryArgs.AddSort(new RequestJson
            {
                { "name", "logtime" },
                { "direction", "desc" }
            });
            // The ProjectId equality filter is added to the caller's where list, so rows are
            // limited to the project in ServicesContainer.ProjectId.
            queryArgs.AddWhere(new RequestJson
            {
                { "name", "ProjectId" },
                { "op", OperatorType.EQ.ToString() },
                { "value", ServicesContainer.ProjectId }
            });
            var queryData = new ORM.DBServices.QueryDataSource()
            {
                ModelType = modelType
            };
            // The options are converted with the same modelType as the data source, so where and
            // sort names resolve against the chosen log model. Foreign models are included in the
            // rows.
            return GetPagingJson(queryData, queryArgs.ConvertToOption(modelType), ViewFlag.IncludeForeignModels);
        }

        /// <summary>
        /// 获取单条日志信息
        /// </summary>
        /// <param name="logType">日志类型</param>
        /// <param name="key">日志标识</param>
        /// <returns></returns>
        [ArgumentRule("modeltype", "modeltype", 0, 1000, true)]
        [ArgumentRule("key", "key", 30, 40, true)]
        public object GetLog(ClientLogType logType, string key)
        {
            // Here NULL is checked before the mapping. The LogError result is discarded and an
            // empty object is returned, so the body carries no error code.
            if (logType == ClientLogType.NULL)
            {
                LogError(ResultCode.L102, new string[] { logType.ToString() });
                return new { };
            }
            // This is the same mapping as in GetLogList, with PageActionLog as the fallback.
            IMyType modelType = null;
            switch (logType)
            {
                case ClientLogType.PageTiming:
                    modelType = MyType.GetType<PageTimingLog>(false);
                    break;
                case ClientLogType.PageView:
                    modelType = MyType.GetType<PageViewLog>(false);
                    break;
                case ClientLogType.ClientMemory:
                    modelType = MyType.GetType<ClientMemoryLog>(false);
                    break;
                case ClientLogType.PageEvent:
                    modelType = MyType.GetType<PageEventLog>(false);
                    break;
                case ClientLogType.PageAction:
                    modelType = MyType.GetType<PageActionLog>(false);
                    break;
                case ClientLogType.PerformanceEntry:
                    modelType = MyType.GetType<PerformanceEntryLog>(false);
                    break;
                default:
                    modelType = MyType.GetType<PageActionLog>(false);
                    break;
            }
            // The record is read by key through DbSession, which is taken from the global config
            // on each access.
            return modelType.GetObject(DbSession, key);
        }

        
    }
}
