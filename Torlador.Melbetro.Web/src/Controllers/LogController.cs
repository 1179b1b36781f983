/*
 * Takes batches of browser-side log entries, such as debug, info, warn and error messages, page
 * views, page events, timing, memory and performance entries, and writes them through an
 * IUILogService on a new thread. It also serves paged queries over UI and system log tables. Each
 * posting method reads its validated request values and the client info on the request thread,
 * packs them into a six-element object array, starts LogSaveThread with it and returns without
 * waiting. LogSaveThread unpacks the array by position, so the element order built by every
 * posting method must match the indexes it reads. The two query methods resolve a model type by
 * name, turn the where and sort JSON into conditions and page the result through the matching
 * service's DbSession.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Config;
using System.Security.Cryptography;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Web.Service;
using Torlador.Melbetro.Net;
using Torlador.Melbetro.Utility;
using Torlador.Melbetro.Helpers;
using System.Web.Script.Services;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Web.Log;

namespace Torlador.Melbetro.Web.Controllers
{
    /// <summary>
    /// Web service controller whose methods take the indexer values checked by the PramaRule
    /// attributes, and whose posting methods all feed the same background save routine.
    /// </summary>
    public class LogController : BaseController
    {
        /// <summary>
        /// 常规js日志
        /// </summary>
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间(logTime)", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容(logData)", typeof(JsonObject[]), true)]
        [ApiService("添加调试日志")]
        [WebMethod(EnableSession = true)]
        public void Debug()
        {
            // The worker receives everything it needs in the argument array, so it does not read
            // request parameters itself.
            Thread theard = new Thread(LogSaveThread);
            // Client info comes from the request and the caller's access token; it travels as the
            // sixth element, and its URL is used in error reports.
            var info = Context.Request.GetClientInfo(GetAccessToken());
            // The element order projectId, logTime, user, level, logData, info is the contract
            // LogSaveThread reads by index 0 to 5; the request completes while the thread may
            // still be writing.
            theard.Start(new object[] { this["projectId"].ConvertTo<string>(), this["logTime"].ConvertTo<long>(), this["user"].ConvertTo<string>(), UILogLevelTypes.Debug, this["logData"].ConvertTo<JsonObject[]>(), info });
        }
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("添加信息日志")]
        [WebMethod(EnableSession = true)]
        public void Info()
        {
            // Same packing as Debug, with the Info level.
            Thread theard = new Thread(LogSaveThread);
            var info = Context.Request.GetClientInfo(GetAccessToken());
            theard.Start(new object[] { this["projectId"].ConvertTo<string>(), this["logTime"].ConvertTo<long>(), this["user"].ConvertTo<string>(), UILogLevelTypes.Info, this["logData"].ConvertTo<JsonObject[]>(), info });
        }
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("添加警告日志")]
        [WebMethod(EnableSession = true)]
        public void Warn()
        {
            // Same packing as Debug, with the Warn level.
            Thread theard = new Thread(LogSaveThread);
            var info = Context.Request.GetClientInfo(GetAccessToken());
            theard.Start(new object[] { this["projectId"].ConvertTo<string>(), this["logTime"].ConvertTo<long>(), this["user"].ConvertTo<string>(), UILogLevelTypes.Warn, this["logData"].ConvertTo<JsonObject[]>(), info });
        }
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("添加错误日志")]
        [WebMethod(EnableSession = true)]
        public void Error()
        {
            // Same packing as Debug, with the Error level.
            Thread theard = new Thread(LogSaveThread);
            var info = Context.Request.GetClientInfo(GetAccessToken());
            theard.Start(new object[] { this["projectId"].ConvertTo<string>(), this["logTime"].ConvertTo<long>(), this["user"].ConvertTo<string>(), UILogLevelTypes.Error, this["logData"].ConvertTo<JsonObject[]>(), info });
        }
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("PV统计")]
        [WebMethod(EnableSession = true)]
        public void PageView()
        {
            // Same packing as Debug, with the PageView level.
            Thread theard = new Thread(LogSaveThread);
            var info = Context.Request.GetClientInfo(GetAccessToken());
            theard.Start(new object[] { this["projectId"].ConvertTo<string>(), this["logTime"].ConvertTo<long>(), this["user"].ConvertTo<string>(), UILogLevelTypes.PageView, this["logData"].ConvertTo<JsonObject[]>(), info });
        }
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("页面事件")]
        [WebMethod(EnableSession = true)]
        public void PageEvent()
        {
            // Same packing as Debug, with the PageEvent level.
            Thread theard = new Thread(LogSaveThread);
            var info = Context.Request.GetClientInfo(GetAccessToken());
            theard.Start(new object[] { this["projectId"].ConvertTo<string>(), this["logTime"].ConvertTo<long>(), this["user"].ConvertTo<string>(), UILogLevelTypes.PageEvent, this["logData"].ConvertTo<JsonObject[]>(), info });
        }

        /// <summary>
        /// Unlike the other posting methods, the logData rule here expects a single JsonObject
        /// rather than an array.
        /// </summary>
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject), true)]
        [ApiService("页面性能")]
        [WebMethod(EnableSession = true)]
        public void PageTiming()
        {
            Thread theard = new Thread(LogSaveThread);
            var info = Context.Request.GetClientInfo(GetAccessToken());
            // The single timing object is wrapped in a one-element array, so LogSaveThread can
            // loop over it like every other batch.
            theard.Start(new object[] { this["projectId"].ConvertTo<string>(), this["logTime"].ConvertTo<long>(), this["user"].ConvertTo<string>(), UILogLevelTypes.PageTiming, new JsonObject[] { this["logData"].ConvertTo<JsonObject>() }, info });
        }
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("客户端内存")]
        [WebMethod(EnableSession = true)]
        public void PageMemory()
        {
            Thread theard = new Thread(LogSaveThread);
            var info = Context.Request.GetClientInfo(GetAccessToken());
            // The level sent is ClientMemory, which LogSaveThread routes to svr.PageMemory.
            theard.Start(new object[] { this["projectId"].ConvertTo<string>(), this["logTime"].ConvertTo<long>(), this["user"].ConvertTo<string>(), UILogLevelTypes.ClientMemory, this["logData"].ConvertTo<JsonObject[]>(), info });
        }
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("PageEntry")]
        [WebMethod(EnableSession = true)]
        public void PageEntry()
        {
            Thread theard = new Thread(LogSaveThread);
            var info = Context.Request.GetClientInfo(GetAccessToken());
            // The level sent is PerformanceEntry, which LogSaveThread routes to svr.PageEntry.
            theard.Start(new object[] { this["projectId"].ConvertTo<string>(), this["logTime"].ConvertTo<long>(), this["user"].ConvertTo<string>(), UILogLevelTypes.PerformanceEntry, this["logData"].ConvertTo<JsonObject[]>(), info });
        }

        /// <summary>
        /// 日志聚合入口
        /// </summary>
        [PramaRule("___api", "类型", 1, 100, true)]
        [PramaRule("type", "类型", 1, 100, true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("日志聚合入口")]
        [WebMethod(EnableSession = true)]
        public void Log()
        {
            // The thread is created up front but only started once a known level has been
            // resolved.
            Thread theard = new Thread(LogSaveThread);
            var info = Context.Request.GetClientInfo(GetAccessToken());
            // The level is taken from ___api first, and the type parameter is only consulted when
            // that conversion gives Unknown.
            var level = this["___api"].ConvertTo<UILogLevelTypes>();
            if (level == UILogLevelTypes.Unknown)
            {
                level = this["type"].ConvertTo<UILogLevelTypes>();
            }
            if (level == UILogLevelTypes.Unknown)
            {
                // With neither parameter naming a level, W5001 is reported with the enum name, the
                // full parameter JSON and the client URL, and nothing is written.
                ErrorCodes.W5001.SubmitError(nameof(UILogLevelTypes), Context.Request.GetPramaJson(true).ToString(), info.URL);
                return;
            }
            theard.Start(new object[] { this["projectId"].ConvertTo<string>(), this["logTime"].ConvertTo<long>(), this["user"].ConvertTo<string>(), level, this["logData"].ConvertTo<JsonObject[]>(), info });
        }
        /// <summary>
        /// 取指定类型的日志列表
        /// </summary>
        [PramaRule("modeltype", "modeltype", 0, 1000, true)]
        [PramaRule("pagesize", "pagesize", 0, 500, false)]
        [PramaRule("pageindex", "pageindex", 0, 10000, false)]
        [PramaRule("where", "where", typeof(JsonObject[]), false)]
        [PramaRule("sort", "sort", typeof(JsonObject[]), false)]
        [ApiService("获取前端日志列表数据", true)]
        [WebMethod(EnableSession = false)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json,
                UseHttpGet = false,
                XmlSerializeString = true)]
        public object GetUILogList()
        {
            // With no paging parameters the first page of 100 rows is returned; a value that
            // int.TryParse rejects sets the target to 0, so pagesize "abc" gives 0.
            int pagesize = 100, pageindex = 0;//默认返回前100行
            var structName = this["modelType"].ToString();
            var para_pagesize = this["pagesize"];
            if (para_pagesize.Exist)
            {
                int.TryParse(para_pagesize.ToString(), out pagesize);
            }
            var para_pageindex = this["pageindex"];
            if (para_pageindex.Exist)
            {
                int.TryParse(para_pageindex.ToString(), out pageindex);
            }
            JsonObject json = null;
            // The model type named by the caller decides which table and columns the where and
            // sort conditions refer to.
            var type = MyType.GetType(structName, true);
            if (type == null)
            {
                // An unknown type name is reported as W1002 and answered with an empty JsonObject
                // rather than an error response.
                ErrorCodes.W1002.SubmitError(structName);
                return new JsonObject();
            }
            var whereArray = Context.Request.GetPramaValue<JsonObject[]>("where");
            var sortArray = Context.Request.GetPramaValue<JsonObject[]>("sort");
            var service = GetService<UILogDbService>();
            // If the service cannot be resolved, json is still null at this point, so the method
            // returns null.
            if (service == null) return json;
            // A missing or empty sort array is replaced by logtime descending, so the newest
            // entries come first by default.
            if (sortArray == null || sortArray.Length == 0)
            {
                sortArray = new[]
                {
                        new JsonObject(){{"name","logtime"},{"direction","desc"} }
                };
            }
            // Sort and where JSON are turned into condition lists against the resolved type;
            // whereArray may be null when the caller sent no filter.
            var sortList = JsonHelper.GetOrderConditions(type, sortArray);
            var whereList = JsonHelper.GetWhereConditions(type, whereArray);
            var db = service.DbSession;
            // GetPaggingJson runs the query on the service's DbSession and builds the page from
            // pageindex, pagesize and both condition lists.
            json = GetPaggingJson(db, type, pageindex, pagesize, whereList, sortList);
            return json;
        }
        /// <summary>
        /// 取指定类型的日志列表
        /// </summary>
        [PramaRule("modeltype", "modeltype", 0, 1000, true)]
        [PramaRule("pagesize", "pagesize", 0, 500, false)]
        [PramaRule("pageindex", "pageindex", 0, 10000, false)]
        [PramaRule("where", "where", typeof(JsonObject[]), false)]
        [PramaRule("sort", "sort", typeof(JsonObject[]), false)]
        [ApiService("获取系统日志列表数据", true)]
        [WebMethod(EnableSession = false)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json,
                UseHttpGet = false,
                XmlSerializeString = true)]
        public object GetSysLogList()
        {
            // Same flow as GetUILogList; only the service that supplies the database session
            // differs.
            int pagesize = 100, pageindex = 0;//默认返回前100行
            var structName = this["modelType"].ToString();
            var para_pagesize = this["pagesize"];
            if (para_pagesize.Exist)
            {
                int.TryParse(para_pagesize.ToString(), out pagesize);
            }
            var para_pageindex = this["pageindex"];
            if (para_pageindex.Exist)
            {
                int.TryParse(para_pageindex.ToString(), out pageindex);
            }
            JsonObject json = null;
            var type = MyType.GetType(structName, true);
            if (type == null)
            {
                ErrorCodes.W1002.SubmitError(structName);
                return new JsonObject();
            }
            var whereArray = Context.Request.GetPramaValue<JsonObject[]>("where");
            var sortArray = Context.Request.GetPramaValue<JsonObject[]>("sort");
            // DbLogService here, where GetUILogList uses UILogDbService, selects which log store
            // is queried.
            var service = GetService<DbLogService>();
            if (service == null) return json;
            if (sortArray == null || sortArray.Length == 0)
            {
                sortArray = new[]
                {
                        new JsonObject(){{"name","logtime"},{"direction","desc"} }
                };
            }
            var sortList = JsonHelper.GetOrderConditions(type, sortArray);
            var whereList = JsonHelper.GetWhereConditions(type, whereArray);
            var db = service.DbSession;
            json = GetPaggingJson(db, type, pageindex, pagesize, whereList, sortList);
            return json;
        }
        #region 内部函数
        /// <summary>
        /// 写日志入库处理
        /// </summary>
        void LogSaveThread(object args)
        {
            // Any exception from unpacking or from the service calls is caught and discarded, so
            // the thread ends normally.
            try
            {
                // Positions 0 to 5 follow the array built by the posting methods; a different
                // order there would make these casts throw, and the catch below would discard the
                // failure.
                var param = (object[])args;
                var projectId = (string)param[0];
                var logTime = (long)param[1];
                // A user that was not sent arrives as null and is stored as an empty string.
                var user = param[2] == null ? "" : (string)param[2];
                var logLevel = (UILogLevelTypes)param[3];
                var logData = (JsonObject[])param[4];
                RequestClientInfo info = (RequestClientInfo)param[5];
                // A null batch returns at once, which also skips the HandleException call at the
                // end of the method.
                if (logData == null) return;
                // The lock is taken on this batch array instance, so it only serializes work done
                // on the same array.
                lock (logData)
                {
                    var svr = GetService<IUILogService>();
                    if (svr == null)
                    {
                        // Without a registered IUILogService, W6001 is reported with the
                        // interface's full name, and the batch is dropped.
                        ErrorCodes.W6001.SubmitError(typeof(IUILogService).FullName);
                    }
                    else
                    {
                        // Every per-entry call falls between BeginCapture and CommitCapture, so
                        // the service is asked to commit once per batch rather than once per
                        // entry.
                        svr.BeginCapture();
                        foreach (var log in logData)
                        {
                            // One level applies to the whole batch; for example, an Error batch of
                            // three entries makes three svr.Error calls.
                            switch (logLevel)
                            {
                                case UILogLevelTypes.Debug:
                                    svr.Debug(projectId, logTime, user, info, log);
                                    break;
                                case UILogLevelTypes.Info:
                                    svr.Info(projectId, logTime, user, info, log);
                                    break;
                                case UILogLevelTypes.Warn:
                                    svr.Warn(projectId, logTime, user, info, log);
                                    break;
                                case UILogLevelTypes.Error:
                                    svr.Error(projectId, logTime, user, info, log);
                                    break;
                                // The enum names and service method names differ here:
                                // ClientMemory goes to PageMemory.
                                case UILogLevelTypes.ClientMemory:
                                    svr.PageMemory(projectId, logTime, user, info, log);
                                    break;
                                case UILogLevelTypes.PageEvent:
                                    svr.PageEvent(projectId, logTime, user, info, log);
                                    break;
                                case UILogLevelTypes.PageTiming:
                                    svr.PageTiming(projectId, logTime, user, info, log);
                                    break;
                                case UILogLevelTypes.PageView:
                                    svr.PageView(projectId, logTime, user, info, log);
                                    break;
                                // PerformanceEntry goes to PageEntry.
                                case UILogLevelTypes.PerformanceEntry:
                                    svr.PageEntry(projectId, logTime, user, info, log);
                                    break;
                                // Levels without a case, such as Unknown, report W5001 once per
                                // entry with the entry's text and the client URL, and the loop
                                // carries on with the next entry.
                                default:
                                    ErrorCodes.W5001.SubmitError(nameof(UILogLevelTypes), log.ToString(), info.URL);
                                    break;
                            }
                        }
                        // A commit failure is reported as W2008 for a write operation with the
                        // exception message and is not rethrown.
                        try
                        {
                            svr.CommitCapture();
                        }
                        catch (System.Exception ex)
                        {
                            ErrorCodes.W2008.SubmitError(OperationType.写, ex.Message);
                        }
                    }
                }
            }
            catch
            {
            }
            // After the batch is processed, HandleException is called with the front-end log
            // storage label, an empty string, the Handle callback and true.
            Context.HandleException("前端日志存储", "", Handle, true);
        }
        /// <summary>
        /// Callback passed to HandleException; it walks the list without acting on any entry and
        /// returns a result constructed with true.
        /// </summary>
        ExceptionHandleResult Handle(ExceptionObject[] list)
        {
            foreach (var exception in list)
            { 
            }
            return new ExceptionHandleResult(true);
        }
        #endregion
    }
}
