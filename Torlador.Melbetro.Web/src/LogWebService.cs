/*
 * Receives browser-side log submissions through session-enabled web methods and writes them to an
 * IUILogService on a separate thread, so the reply does not wait for storage. Each method reads
 * the caller's client info, wraps its work in BeginBiz, InvokeBiz and EndBiz, and inside InvokeBiz
 * starts a thread on LogSaveThread with a six-element argument array. LogSaveThread unpacks that
 * array by position, chooses the service method from the level type, and passes it each logData
 * entry between BeginCapture and CommitCapture. Log is a combined entry point that takes the level
 * from request parameters rather than from the method.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Service;
using System;
using System.Web;
using System.Web.Services;

namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// The PramaRule attributes on each method declare the accepted request parameters. Their
    /// integer bounds, as for projectId (30, 40) and user (1, 50), select the string-length rule,
    /// so a projectId must be 30 to 40 characters long after trimming.
    /// </summary>
    public class LogWebService : BaseWebService
    {
        /// <summary>
        /// 插入调试日志
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="logTime">日志发生时间(logTime)</param>
        /// <param name="user">操作人</param>
        /// <param name="logData">日志内容(logData)</param>
        [WebMethod(EnableSession = true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间(logTime)", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容(logData)", typeof(JsonObject[]), true)]
        [ApiService("添加调试日志", false, ServiceAccessLevel.Public, true, false)]
        public void Debug()
        {
            // The thread is only created here; it starts inside the InvokeBiz callback, which is
            // also where the request parameters are read through this[...].
            var thread = new System.Threading.Thread(LogSaveThread);
            // Client info is read here, on the request thread, and handed to the background thread
            // as the last slot of the argument array.
            var reqClient = Context.Request.GetClientInfo(this.GetAccessToken(false));
            BeginBiz();
            InvokeBiz(() =>
            {
                // The array order is fixed: project ID, log time as long, user, level type,
                // JsonObject[] entries, client info. LogSaveThread casts each slot by this
                // position, so any change here must be matched there.
                thread.Start(new object[] {
                    this["projectId"].ConvertTo<string>(),
                    this["logTime"].ConvertTo<long>(),
                    this["user"].ConvertTo<string>(),
                    Web.Log.UILogLevelTypes.Debug,
                    this["logData"].ConvertTo<JsonObject[]>(),
                    reqClient
                });
                // The callback computes nothing for the reply; the entries are stored by the
                // thread it started.
                return null;
            });
            // This success result is built without waiting for the thread, so it does not reflect
            // whether the entries were actually stored.
            EndBiz(true, "调试日志已提交", null, reqClient);
        }


        /// <summary>
        /// 信息日志
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="logTime">日志发生时间</param>
        /// <param name="user">操作人</param>
        /// <param name="logData">日志内容</param>
        [WebMethod(EnableSession = true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("添加信息日志", false, ServiceAccessLevel.Public, true, false)]
        public void Info()
        {
            // Same flow as Debug, except that the Info level sends every entry to
            // IUILogService.Info.
            var thread = new System.Threading.Thread(LogSaveThread);
            var reqClient = Context.Request.GetClientInfo(this.GetAccessToken(false));
            BeginBiz();
            InvokeBiz(() =>
            {
                thread.Start(new object[] {
                    this["projectId"].ConvertTo<string>(),
                    this["logTime"].ConvertTo<long>(),
                    this["user"].ConvertTo<string>(),
                    Web.Log.UILogLevelTypes.Info,
                    this["logData"].ConvertTo<JsonObject[]>(),
                    reqClient
                });
                return null;
            });
            EndBiz(true, "信息日志已提交", null, reqClient);
        }


        /// <summary>
        /// 警告日志
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="logTime">日志发生时间</param>
        /// <param name="user">操作人</param>
        /// <param name="logData">日志内容</param>
        [WebMethod(EnableSession = true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("添加警告日志", false, ServiceAccessLevel.Public, true, false)]
        public void Warn()
        {
            // Same flow as Debug, except that the Warn level sends every entry to
            // IUILogService.Warn.
            var thread = new System.Threading.Thread(LogSaveThread);
            var reqClient = Context.Request.GetClientInfo(this.GetAccessToken(false));
            BeginBiz();
            InvokeBiz(() =>
            {
                thread.Start(new object[] {
                    this["projectId"].ConvertTo<string>(),
                    this["logTime"].ConvertTo<long>(),
                    this["user"].ConvertTo<string>(),
                    Web.Log.UILogLevelTypes.Warn,
                    this["logData"].ConvertTo<JsonObject[]>(),
                    reqClient
                });
                return null;
            });
            EndBiz(true, "警告日志已提交", null, reqClient);
        }


        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="logTime">日志发生时间</param>
        /// <param name="user">操作人</param>
        /// <param name="logData">日志内容</param>
        [WebMethod(EnableSession = true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("添加错误日志", false, ServiceAccessLevel.Public, true, false)]
        public void Error()
        {
            // Same flow as Debug, except that the Error level sends every entry to
            // IUILogService.Error.
            var thread = new System.Threading.Thread(LogSaveThread);
            var reqClient = Context.Request.GetClientInfo(this.GetAccessToken(false));
            BeginBiz();
            InvokeBiz(() =>
            {
                thread.Start(new object[] {
                    this["projectId"].ConvertTo<string>(),
                    this["logTime"].ConvertTo<long>(),
                    this["user"].ConvertTo<string>(),
                    Web.Log.UILogLevelTypes.Error,
                    this["logData"].ConvertTo<JsonObject[]>(),
                    reqClient
                });
                return null;
            });
            EndBiz(true, "错误日志已提交", null, reqClient);
        }



        /// <summary>
        /// PV统计日志
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="logTime">日志发生时间</param>
        /// <param name="user">操作人</param>
        /// <param name="logData">日志内容</param>
        [WebMethod(EnableSession = true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("PV统计", false, ServiceAccessLevel.Public, true, false)]
        public void PageView()
        {
            // Same flow as Debug, except that the PageView level sends every entry to
            // IUILogService.PageView.
            var thread = new System.Threading.Thread(LogSaveThread);
            var reqClient = Context.Request.GetClientInfo(this.GetAccessToken(false));
            BeginBiz();
            InvokeBiz(() =>
            {
                thread.Start(new object[] {
                    this["projectId"].ConvertTo<string>(),
                    this["logTime"].ConvertTo<long>(),
                    this["user"].ConvertTo<string>(),
                    Web.Log.UILogLevelTypes.PageView,
                    this["logData"].ConvertTo<JsonObject[]>(),
                    reqClient
                });
                return null;
            });
            EndBiz(true, "PV统计日志已提交", null, reqClient);
        }


        /// <summary>
        /// 页面事件日志
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="logTime">日志发生时间</param>
        /// <param name="user">操作人</param>
        /// <param name="logData">日志内容</param>
        [WebMethod(EnableSession = true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("页面事件", false, ServiceAccessLevel.Public, true, false)]
        public void PageEvent()
        {
            // Same flow as Debug, except that the PageEvent level sends every entry to
            // IUILogService.PageEvent.
            var thread = new System.Threading.Thread(LogSaveThread);
            var reqClient = Context.Request.GetClientInfo(this.GetAccessToken(false));
            BeginBiz();
            InvokeBiz(() =>
            {
                thread.Start(new object[] {
                    this["projectId"].ConvertTo<string>(),
                    this["logTime"].ConvertTo<long>(),
                    this["user"].ConvertTo<string>(),
                    Web.Log.UILogLevelTypes.PageEvent,
                    this["logData"].ConvertTo<JsonObject[]>(),
                    reqClient
                });
                return null;
            });
            EndBiz(true, "页面事件日志已提交", null, reqClient);
        }



        /// <summary>
        /// 页面性能日志
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="logTime">日志发生时间</param>
        /// <param name="user">操作人</param>
        /// <param name="logData">日志内容</param>
        [WebMethod(EnableSession = true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject), true)]
        [ApiService("页面性能", false, ServiceAccessLevel.Public, true, false)]
        public void PageTiming()
        {
            // Same flow as Debug, except that the PageTiming level sends the entry to
            // IUILogService.PageTiming.
            var thread = new System.Threading.Thread(LogSaveThread);
            var reqClient = Context.Request.GetClientInfo(this.GetAccessToken(false));
            BeginBiz();
            InvokeBiz(() =>
            {
                // For this method logData is declared as a single JsonObject, so it is wrapped in
                // a one-element array to fill the JsonObject[] slot that LogSaveThread casts.
                thread.Start(new object[] {
                    this["projectId"].ConvertTo<string>(),
                    this["logTime"].ConvertTo<long>(),
                    this["user"].ConvertTo<string>(),
                    Web.Log.UILogLevelTypes.PageTiming,
                    new[]{this["logData"].ConvertTo<JsonObject>() },
                    reqClient
                });
                return null;
            });
            EndBiz(true, "页面性能日志已提交", null, reqClient);
        }



        /// <summary>
        /// 客户端内存日志
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="logTime">日志发生时间</param>
        /// <param name="user">操作人</param>
        /// <param name="logData">日志内容</param>
        [WebMethod(EnableSession = true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("客户端内存", false, ServiceAccessLevel.Public, true, false)]
        public void PageMemory()
        {
            // The level sent is ClientMemory, which LogSaveThread maps to
            // IUILogService.PageMemory.
            var thread = new System.Threading.Thread(LogSaveThread);
            var reqClient = Context.Request.GetClientInfo(this.GetAccessToken(false));
            BeginBiz();
            InvokeBiz(() =>
            {
                thread.Start(new object[] {
                    this["projectId"].ConvertTo<string>(),
                    this["logTime"].ConvertTo<long>(),
                    this["user"].ConvertTo<string>(),
                    Web.Log.UILogLevelTypes.ClientMemory,
                    this["logData"].ConvertTo<JsonObject[]>(),
                    reqClient
                });
                return null;
            });
            EndBiz(true, "客户端内存日志已提交", null, reqClient);
        }
        [WebMethod(EnableSession = true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("PageEntry", false, ServiceAccessLevel.Public, true, false)]
        public void PageEntry()
        {
            // The level sent is PerformanceEntry, which LogSaveThread maps to
            // IUILogService.PageEntry.
            var thread = new System.Threading.Thread(LogSaveThread);
            var reqClient = Context.Request.GetClientInfo(this.GetAccessToken(false));
            BeginBiz();
            InvokeBiz(() =>
            {
                thread.Start(new object[] {
                    this["projectId"].ConvertTo<string>(),
                    this["logTime"].ConvertTo<long>(),
                    this["user"].ConvertTo<string>(),
                    Web.Log.UILogLevelTypes.PerformanceEntry,
                    this["logData"].ConvertTo<JsonObject[]>(),
                    reqClient
                });
                return null;
            });
            EndBiz(true, "PageEntry日志已提交", null, reqClient);
        }
        /// <summary>
        /// Besides the usual log parameters, this method requires ___api and type, each 1 to 100
        /// characters long. type is consulted for the level only when ___api gives none, but it is
        /// always read for the reply message.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [PramaRule("___api", "类型", 1, 100, true)]
        [PramaRule("type", "类型", 1, 100, true)]
        [PramaRule("projectId", "项目ID", 30, 40, true)]
        [PramaRule("logTime", "日志发生时间", typeof(long), true)]
        [PramaRule("user", "操作人", 1, 50, false)]
        [PramaRule("logData", "日志内容", typeof(JsonObject[]), true)]
        [ApiService("日志聚合入口", false, ServiceAccessLevel.Public, true, false)]
        public void Log()
        {
            var thread = new System.Threading.Thread(LogSaveThread);
            var reqClient = Context.Request.GetClientInfo(this.GetAccessToken(false));
            BeginBiz();
            InvokeBiz(() =>
            {
                // The level comes from ___api first and falls back to type when ___api converts to
                // Unknown. For example, if ___api converts to Unknown and type converts to Warn,
                // the entries are logged at Warn.
                var apipath = this["___api"].ConvertTo<Web.Log.UILogLevelTypes>();
                if (apipath == Web.Log.UILogLevelTypes.Unknown) apipath = this["type"].ConvertTo<Web.Log.UILogLevelTypes>();
                if (apipath == Web.Log.UILogLevelTypes.Unknown)
                {
                    // When neither parameter names a level, error W5001 is reported with the full
                    // request parameters as JSON and the client URL, and no thread is started.
                    ExtendMethods.SubmitError(ErrorCodes.W5001, "UILogLevelTypes", Context.Request.GetPramaJson(true).ToString(), reqClient.URL);
                    return null;
                }
                thread.Start(new object[] {
                    this["projectId"].ConvertTo<string>(),
                    this["logTime"].ConvertTo<long>(),
                    this["user"].ConvertTo<string>(),
                    apipath,
                    this["logData"].ConvertTo<JsonObject[]>(),
                   reqClient
                });
                return null;
            });
            // The message is built from the raw type parameter, not from the resolved level.
            EndBiz(true, this["type"].ToString() + "日志已提交", null, reqClient);
        }
        /// <summary>
        /// Runs on the background thread started by each web method; args must be the six-element
        /// array built there.
        /// </summary>
        private void LogSaveThread(object args)
        {
            try
            {
                var reqValue = args as object[];
                var projectId = (string)reqValue[0];
                var logTime = (long)reqValue[1];
                // A null user is stored as an empty string. The other slots are cast directly, so
                // a wrong type in any slot throws and is swallowed by the outer catch.
                var user = reqValue[2] == null ? "" : (string)reqValue[2];
                var logType = (Torlador.Melbetro.Web.Log.UILogLevelTypes)reqValue[3];
                var logData = (JsonObject[])reqValue[4];
                var reqClient = (RequestClientInfo)reqValue[5];
                // With no entries the method returns at once. This return, like the one for a
                // missing service, also skips the HandleException call at the end.
                if (logData is null) return;
                lock (logData)
                {
                    // The log service is looked up on every call; if none is found, W6001 is
                    // reported with the interface's full name and nothing is logged.
                    var hdLog = this.GetService<Web.Log.IUILogService>();
                    if (hdLog == null)
                    {
                        ExtendMethods.SubmitError(ErrorCodes.W6001, typeof(Web.Log.IUILogService).FullName);
                        return;
                    }
                    // All entries of one request share a single capture: BeginCapture runs before
                    // the first item and one CommitCapture runs after the last.
                    hdLog.BeginCapture();
                    foreach (var item in logData)
                    {
                        // The level is the same for every entry, so every item goes to the same
                        // service method; ClientMemory maps to PageMemory and PerformanceEntry to
                        // PageEntry.
                        switch (logType)
                        {
                            case Web.Log.UILogLevelTypes.Debug:
                                hdLog.Debug(projectId, logTime, user, reqClient, item);
                                break;
                            case Web.Log.UILogLevelTypes.Info:
                                hdLog.Info(projectId, logTime, user, reqClient, item);
                                break;
                            case Web.Log.UILogLevelTypes.Warn:
                                hdLog.Warn(projectId, logTime, user, reqClient, item);
                                break;
                            case Web.Log.UILogLevelTypes.Error:
                                hdLog.Error(projectId, logTime, user, reqClient, item);
                                break;
                            case Web.Log.UILogLevelTypes.ClientMemory:
                                hdLog.PageMemory(projectId, logTime, user, reqClient, item);
                                break;
                            case Web.Log.UILogLevelTypes.PageEvent:
                                hdLog.PageEvent(projectId, logTime, user, reqClient, item);
                                break;
                            case Web.Log.UILogLevelTypes.PageTiming:
                                hdLog.PageTiming(projectId, logTime, user, reqClient, item);
                                break;
                            case Web.Log.UILogLevelTypes.PageView:
                                hdLog.PageView(projectId, logTime, user, reqClient, item);
                                break;
                            case Web.Log.UILogLevelTypes.PerformanceEntry:
                                hdLog.PageEntry(projectId, logTime, user, reqClient, item);
                                break;
                            default:
                                // Any other level, including Unknown, reports W5001 once per
                                // entry, with that entry's JSON and the client URL.
                                ExtendMethods.SubmitError(ErrorCodes.W5001, "UILogLevelTypes", item.ToString(), reqClient.URL);
                                break;
                        }
                    }
                    // A failing commit is reported as W2008 with the DBConnect operation type and
                    // the exception message, and does not end the method.
                    try
                    {
                        hdLog.CommitCapture(2000);
                    }
                    catch (System.Exception ce)
                    {
                        ExtendMethods.SubmitError(ErrorCodes.W2008, Exception.OperationType.DBConnect, ce.Message);
                    }
                }

            }
            catch { }
            // Reached when the try block completes or throws. The empty catch above keeps any
            // exception from leaving the thread, where an unhandled exception would end the
            // process. HandleException receives Handle as its callback.
            this.HandleException(this.Handle);
        }
        /// <summary>
        /// Returns a result built from true and null for any list passed in.
        /// </summary>
        private Exception.ExceptionHandleResult Handle(Exception.ExceptionObject[] list)
        {
            foreach (var item in list)
            {
            }
            return new Exception.ExceptionHandleResult(true, null);
        }
    }
}
