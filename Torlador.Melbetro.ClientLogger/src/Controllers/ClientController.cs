/*
 * Receives client-side log submissions sent as form posts and passes them to an IClientLogService
 * resolved from the controller. Each action reads client info from the request and its access
 * token. It then calls LogSaveThreadAsync with a fixed ClientLogType and PageLogType, except Log,
 * which takes the type from its ___api argument. LogSaveThreadAsync is async void and is not
 * awaited, so an action usually returns before its entries are written inside a
 * BeginCapture/CommitCapture pair on a thread-pool thread. Exceptions for the session are then
 * handed to Handle, which prints them to the console.
 */
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.ClientLogger.Entities;

namespace Torlador.Melbetro.ClientLogger.Controllers
{
    /// <summary>
    /// 客户端日志API控制器
    /// </summary>
    public class ClientController : WebApi.BaseController
    {
        /// <summary>
        /// 数据访问上下文
        /// </summary>
        protected override Torlador.Melbetro.Core.IDBSession DbSession
        {
            // Read through Config.GetConfig() on each access; this controller keeps no copy of the
            // session.
            get { return Config.GetConfig().DbSession; }
        }

        /// <summary>
        /// 请求终端
        /// </summary>
        protected RequestTerminal Terminal { get; private set; }

        /// <summary>
        /// 初始化终端
        /// </summary>
        /// <param name="apiService">接口服务</param>
        /// <param name="checkToken">是否检验Token</param>
        /// <param name="checkAuthorization">是否校验授权</param>
        /// <returns>返回初始化后的请求终端</returns>
        protected override WebApi.Core.IRequestTerminal InitialTerminal(WebApi.Action.IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            // Built on the first call and kept for the life of this controller instance, so later
            // calls return the same terminal without reading the client info or IP again.
            if (Terminal == null)
            {
                Terminal = new RequestTerminal(base.GetClientInfo(), base.GetClientIp());
            }

            return Terminal;
        }

        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="___api">接口类型</param>
        /// <param name="pageLogType">日志类型</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logData">日志(数组)</param>
        /// <returns>无</returns>
        [ArgumentRule("___api", "类型", typeof(ClientLogType))]
        [ArgumentRule("logTime", "日志发生时间", typeof(long))]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]))]//日志集合
        public object Log(ClientLogType ___api, [FromForm] string title, [FromForm] string url, [FromForm] string referrer, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData, [FromForm] PageLogType pageLogType = PageLogType.None)
        {
            // Client info comes from the request together with its access token.
            // LogSaveThreadAsync uses its URL in error logs and its SessionId for exception
            // handling after saving.
            var clientInfo = HttpContext.Request.GetClientInfo(GetAccessToken());

            //判定其中操作类型
            if (___api == ClientLogType.UnSupplied)
            {
                base.LogError(ResultCode.L501, "UILogLevelTypes", logData.ToString(), clientInfo.URL);

                return Json("NOT SUPPlIED API TYPE");
            }

            // Each entry is written to the console here, separately from the saving path.
            foreach (var log in logData)
            {
                Console.WriteLine(log.ToString());
            }

            // Not awaited, because LogSaveThreadAsync is async void. This line returns once its
            // Task.Run is pending, usually before the service sees any entry. When ___api is
            // PageAction, pageLogType chooses the level. The default None matches no level, so
            // such entries produce no service call.
            LogSaveThreadAsync(clientInfo, title, url, referrer, logTime, user, ___api, pageLogType, logData);

            // Succeed() is returned whatever happens during the later saving, because errors there
            // are only logged or printed.
            return Succeed();
        }



        /// <summary>
        /// Debug日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logData">日志(数组)</param>
        /// <returns>无</returns>
        [ArgumentRule("logTime", "日志发生时间(logTime)", typeof(long))]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容(logData)", typeof(RequestJson[]))]//日志集合
        public object Debug([FromForm] string title, [FromForm] string url, [FromForm] string referrer, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            var clientInfo = HttpContext.Request.GetClientInfo(GetAccessToken());

            // Debug, Info, Warn and Error all pass PageAction with the PageLogType named after the
            // action. The action name chooses the level used when saving.
            LogSaveThreadAsync(clientInfo, title, url, referrer, logTime, user, ClientLogType.PageAction, PageLogType.Debug, logData);

            return Succeed();
        }


        /// <summary>
        /// Info日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logData">日志(数组)</param>
        /// <returns>无</returns>
        [ArgumentRule("logTime", "日志发生时间", typeof(long))]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]))]//日志集合
        public object Info([FromForm] string title, [FromForm] string url, [FromForm] string referrer, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            var clientInfo = HttpContext.Request.GetClientInfo(GetAccessToken());

            LogSaveThreadAsync(clientInfo, title, url, referrer, logTime, user, ClientLogType.PageAction, PageLogType.Info, logData);

            return Succeed();
        }

        /// <summary>
        /// Warn日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logData">日志(数组)</param>
        /// <returns>无</returns>
        [ArgumentRule("logTime", "日志发生时间", typeof(long))]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]))]//日志集合
        public object Warn([FromForm] string title, [FromForm] string url, [FromForm] string referrer, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            var clientInfo = HttpContext.Request.GetClientInfo(GetAccessToken());

            LogSaveThreadAsync(clientInfo, title, url, referrer, logTime, user, ClientLogType.PageAction, PageLogType.Warn, logData);

            return Succeed();
        }

        /// <summary>
        /// Error日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logData">日志(数组)</param>
        /// <returns>无</returns>
        [ArgumentRule("logTime", "日志发生时间", typeof(long))]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]))]//日志集合
        public object Error([FromForm] string title, [FromForm] string url, [FromForm] string referrer, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            var clientInfo = HttpContext.Request.GetClientInfo(GetAccessToken());

            LogSaveThreadAsync(clientInfo, title, url, referrer, logTime, user, ClientLogType.PageAction, PageLogType.Error, logData);

            return Succeed();
        }


        /// <summary>
        /// 页面视图日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logData">日志(数组)</param>
        /// <returns>无</returns>
        [ArgumentRule("logTime", "日志发生时间", typeof(long))]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]))]//日志集合
        public object PageView([FromForm] string title, [FromForm] string url, [FromForm] string referrer, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            var clientInfo = HttpContext.Request.GetClientInfo(GetAccessToken());

            // PageView and PageEvent pass PageLogType.None, which is ignored because the level is
            // only read on the PageAction path.
            LogSaveThreadAsync(clientInfo, title, url, referrer, logTime, user, ClientLogType.PageView, PageLogType.None, logData);

            return Succeed();
        }

        /// <summary>
        /// 页面事件日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logData">日志(数组)</param>
        /// <returns>无</returns>
        [ArgumentRule("logTime", "日志发生时间", typeof(long))]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]))]//日志集合
        public object PageEvent([FromForm] string title, [FromForm] string url, [FromForm] string referrer, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            var clientInfo = HttpContext.Request.GetClientInfo(GetAccessToken());

            LogSaveThreadAsync(clientInfo, title, url, referrer, logTime, user, ClientLogType.PageEvent, PageLogType.None, logData);

            return Succeed();
        }


        /// <summary>
        /// 页面计时日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logData">日志</param>
        /// <returns>无</returns>
        [ArgumentRule("logTime", "日志发生时间", typeof(long))]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson))]
        public object PageTiming([FromForm] string title, [FromForm] string url, [FromForm] string referrer, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson logData)
        {
            // logData here is a single object rather than an array, which matches its rule
            // declaring typeof(RequestJson).
            var clientInfo = HttpContext.Request.GetClientInfo(GetAccessToken());

            // The single entry binds to the params parameter of LogSaveThreadAsync as a
            // one-element array, so the loop there runs once.
            LogSaveThreadAsync(clientInfo, title, url, referrer, logTime, user, ClientLogType.PageTiming, PageLogType.None, logData);

            return Succeed();
        }

        /// <summary>
        /// 页面内存日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logData">日志(数组)</param>
        /// <returns>无</returns>
        [ArgumentRule("logTime", "日志发生时间", typeof(long))]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]))]//日志集合
        public object PageMemory([FromForm] string title, [FromForm] string url, [FromForm] string referrer, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            var clientInfo = HttpContext.Request.GetClientInfo(GetAccessToken());

            // ClientMemory is routed to the service's PageMemory method. The response is a plain
            // new object() rather than Succeed(), unlike the other actions.
            LogSaveThreadAsync(clientInfo, title, url, referrer, logTime, user, ClientLogType.ClientMemory, PageLogType.None, logData);

            return new object();
        }


        /// <summary>
        /// Entry日志
        /// </summary>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logData">日志(数组)</param>
        /// <returns>无</returns>
        [ArgumentRule("logTime", "日志发生时间", typeof(long))]
        [ArgumentRule("user", "操作人", 1, 50, false)]
        [ArgumentRule("logData", "日志内容", typeof(RequestJson[]))]//日志集合
        public object PageEntry([FromForm] string title, [FromForm] string url, [FromForm] string referrer, [FromForm] string user, [FromForm] long logTime, [FromForm] RequestJson[] logData)
        {
            var clientInfo = HttpContext.Request.GetClientInfo(GetAccessToken());

            // PerformanceEntry is routed to the service's PageEntry method.
            LogSaveThreadAsync(clientInfo, title, url, referrer, logTime, user, ClientLogType.PerformanceEntry, PageLogType.None, logData);

            return Succeed();
        }

        /// <summary>
        /// UI日志保存
        /// </summary>
        /// <param name="info">HTTP请求客户端信息</param>
        /// <param name="title">日志标题</param>
        /// <param name="url">当前URL</param>
        /// <param name="referrer">URL来源</param>
        /// <param name="user">操作员</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="logType">日志类型</param>
        /// <param name="pageLogType">页面日志类型</param>
        /// <param name="logs">日志</param>        
        private async void LogSaveThreadAsync(WebApi.Core.IRequestClientInfo info, string title, string url, string referrer, long logTime, string user, ClientLogType logType, PageLogType pageLogType, params RequestJson[] logs)
        {
            // A null or empty batch returns before the service is resolved. Nothing is captured or
            // committed, and no session exception handling runs.
            if (logs == null || logs.Length == 0)
            {
                return;
            }

            // Resolved on each call. A missing registration is logged with code L601 and the
            // interface's full name, and the batch is dropped.
            var clientLogSvr = GetService<IClientLogService>();
            if (clientLogSvr == null)
            {
                base.LogError(ResultCode.L601, typeof(IClientLogService).FullName);
                return;
            }

            // The saving runs on a thread-pool thread and works on the arguments the action passed
            // in.
            await Task.Run(async () =>
            {

                try
                {
                    // BeginCapture opens a capture that the CommitCapture below closes; every
                    // service call for this batch falls between the two.
                    clientLogSvr.BeginCapture();
                    // Each entry gets its own call with the same title, url, referrer, time, user
                    // and client info. For example, a batch of three PageEvent entries makes three
                    // PageEvent calls.
                    foreach (var log in logs)
                    {
                        // logType chooses the service method. For PageAction, the nested switch on
                        // pageLogType chooses among Debug, Info, Warn and Error.
                        switch (logType)
                        {
                            case ClientLogType.PageAction:
                                switch (pageLogType)
                                {
                                    case PageLogType.Debug://调试
                                        clientLogSvr.Debug(title, url, referrer, logTime, user, info, log);
                                        break;
                                    case PageLogType.Info://消息
                                        clientLogSvr.Info(title, url, referrer, logTime, user, info, log);
                                        break;
                                    case PageLogType.Warn://警告
                                        clientLogSvr.Warn(title, url, referrer, logTime, user, info, log);
                                        break;
                                    case PageLogType.Error://错误
                                        clientLogSvr.Error(title, url, referrer, logTime, user, info, log);
                                        break;
                                }
                                break;

                            case ClientLogType.ClientMemory:
                                clientLogSvr.PageMemory(title, url, referrer, logTime, user, info, log);
                                break;
                            case ClientLogType.PageEvent:
                                clientLogSvr.PageEvent(title, url, referrer, logTime, user, info, log);
                                break;
                            case ClientLogType.PageTiming:
                                clientLogSvr.PageTiming(title, url, referrer, logTime, user, info, log);
                                break;
                            case ClientLogType.PageView:
                                clientLogSvr.PageView(title, url, referrer, logTime, user, info, log);
                                break;
                            case ClientLogType.PerformanceEntry:
                                clientLogSvr.PageEntry(title, url, referrer, logTime, user, info, log);
                                break;

                            // Any type without a case is logged for each entry with code L501, the
                            // entry text and the request URL, and the loop continues with the next
                            // entry.
                            default:
                                base.LogError(ResultCode.L501, "UILogLevelTypes", log.ToString(), info.URL);
                                break;
                        }
                    }
                }
                catch (System.Exception exp)
                {
                    // A failure in any service call ends the loop, so the remaining entries in the
                    // batch are not saved. The error only goes to the console, and execution
                    // continues to the commit.
                    Console.WriteLine("LogSaveThreadAsync=>" + exp.ToString());
                }

                try
                {
                    // Runs even when the loop threw, because the catch above does not rethrow. A
                    // commit failure is logged with code L208 and the exception message.
                    clientLogSvr.CommitCapture(2000);
                }
                catch (System.Exception exp)
                {
                    base.LogError(ResultCode.L208, exp.Message);
                }

                // After saving, exceptions recorded for this request's session id are passed to
                // Handle through HandleExceptionAsync.
                var sessionId = info.SessionId;
                await HttpContext.HandleExceptionAsync(Handle, sessionId);

            });
        }

        private Exception.ExceptionHandleResult Handle(Exception.ExceptionObject[] list)
        {
            // Each exception object is printed on its own console line, prefixed with the local
            // time in yyyy-MM-dd HH:mm:ss form and a fixed label.
            foreach (var ex in list)
            {
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "-ClientLogApi异常：" + ex.Message);
            }

            // The same result, built from true and null, is returned whatever the list held,
            // including an empty list.
            return new Exception.ExceptionHandleResult(true, null);
        }

    }
}
