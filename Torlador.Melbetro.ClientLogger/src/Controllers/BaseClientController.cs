/*
 * An abstract ASP.NET Core controller that takes batches of browser-side log records from form
 * posts and passes each record to an IClientLogService. Each public action reads the client info
 * from the request and its access token, then calls LogSaveThreadAsync with a fixed ClientLogType.
 * The level actions Debug, Info, Warn and Error also pass a fixed PageActionType, while Log takes
 * both values from its arguments. LogSaveThreadAsync resolves the service, writes every record
 * between BeginCapture and CommitCapture inside Task.Run, then hands the session's exceptions to
 * Handle, which prints them to the console. The request terminal the base class asks for is built
 * lazily and kept in Terminal.
 */
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.ClientLogger.Entities;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.ClientLogger.Controllers;

/// <summary>
/// BaseClientController
/// </summary>
public abstract class BaseClientController : BaseController
{
    /// <summary>
    /// 重载基类Db。
    /// </summary>
    protected override IDBSession DbSession => Config.GetConfig().DbSession;
    /// <summary>
    /// Terminal
    /// </summary>
    protected RequestTerminal? Terminal
    {
        // Only this class assigns the property, and only InitialTerminal does so, the first time
        // it runs while the value is null.
        get; private set;
    }

    #region 重写
    /// <summary>
    /// 初始化终端。
    /// </summary>
    /// <param name="apiService">要初始化的终端绑定的Api服务。</param>
    /// <param name="checkToken">指定是否检测客户端Token。</param>
    /// <param name="checkAuthorization">指定是否检测客户端Token对应授权项目。</param>
    /// <returns>返回初始化完成的终端。</returns>
    protected override IRequestTerminal InitialTerminal(IApiService apiService, bool checkToken, bool checkAuthorization)
    {
        // The arguments are not consulted here. The terminal depends only on GetClientInfo and
        // GetClientIp, so every later call returns the same object built on the first call.
        if (Terminal == null)
        {
            // The client info and IP are captured once, at creation. Later calls on the same
            // controller reuse these values and do not read them again.
            Terminal = new RequestTerminal(GetClientInfo(), GetClientIp());
        }
        return Terminal;
    }
    /// <summary>
    /// Api定向入口
    /// </summary>
    /// <param name="___api">api类型</param>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">时间戳</param>
    /// <param name="logData">日志</param>
    /// <param name="actionType">page类型</param>
    /// <returns></returns>
    [ArgumentRule("___api", "类型", typeof(ClientLogType), true)]
    [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
    [ArgumentRule("user", "操作人", 1, 50, false)]
    [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
    public async Task<object> Log(ClientLogType ___api,
                                [FromForm] string title,
                                [FromForm] string url,
                                [FromForm] string referrer,
                                [FromForm] string platform,
                                [FromForm] int availHeight,
                                [FromForm] int availWidth,
                                [FromForm] string vendor,
                                [FromForm] string user,
                                [FromForm] long logTime,
                                [FromForm] RequestJson[] logData,
                                [FromForm] PageActionType actionType = PageActionType.None)
    {
        // Built from the request plus the access token. The URL and SessionId read from it later
        // in LogSaveThreadAsync come from this object.
        var info = HttpContext.Request.GetClientInfo(GetAccessToken());
        // ClientLogType.None is rejected before any service is resolved. Nothing is written, and
        // the caller still gets a normal UsefulData result rather than an exception.
        if (___api == ClientLogType.None)
        {
            // The L501 entry records the whole request data serialised as text, together with the
            // client URL. This gives enough detail to see what the client sent.
            LogError(ResultCode.L501, "UILogLevelTypes", HttpContext.Request.GetRequestData().ToString(true), info.URL);
            // The message travels in the response body, so the caller can tell this case apart
            // from the empty success result further down.
            return new UsefulData<string>("NOT SUPPlIED API TYPE");
        }
        // Every type other than None is passed on unchanged. For PageAction, actionType picks the
        // level. For example, ___api=PageAction with actionType omitted defaults to None, and the
        // loop then writes nothing for any record. The call is awaited, so the response waits
        // until the commit and exception handling finish.
        await LogSaveThreadAsync(info, title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, ___api, actionType, logData);
        // The same empty result is returned whether records were written, skipped, or dropped
        // after a failure inside LogSaveThreadAsync. Those failures go to the log or the console,
        // not to the caller.
        return new UsefulData();
    }
    #endregion

    #region Actions
    /// <summary>
    /// 记录客户端日志记录-Debug
    /// </summary>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">日志发生时间</param>
    /// <param name="logData">日志内容</param>
    /// <returns></returns>
    [ArgumentRule("logTime", "日志发生时间(logTime)", typeof(long), true)]
    [ArgumentRule("user", "操作人", 1, 50, false)]
    [ArgumentRule("logData", "日志内容(logData)", typeof(RequestJson[]), true)]
    public async Task<object> Debug([FromForm] string? title,
                                 [FromForm] string url, [FromForm] string referrer, [FromForm] string platform, [FromForm] int availHeight, [FromForm] int availWidth, [FromForm] string vendor,
                                 [FromForm] string user,
                                 [FromForm] long logTime, [FromForm] RequestJson[] logData)
    {
        // The same steps are shared by Info, Warn and Error. Only the PageActionType passed below
        // differs.
        var info = HttpContext.Request.GetClientInfo(GetAccessToken());
        // This passes PageAction with PageActionType.Debug, so the loop writes a debug entry for
        // each item.
        await LogSaveThreadAsync(info, title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, ClientLogType.PageAction, PageActionType.Debug, logData);
        // Reached only after the whole batch has been committed, because the save above is
        // awaited.
        return new UsefulData();
    }
    /// <summary>
    /// 记录客户端日志记录-Info。
    /// </summary>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">日志发生时间</param>
    /// <param name="logData">日志内容</param>
    /// <returns></returns>
    [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
    [ArgumentRule("user", "操作人", 1, 50, false)]
    [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
    public async Task<object> Info([FromForm] string? title,
                                 [FromForm] string url, [FromForm] string referrer, [FromForm] string platform, [FromForm] int availHeight, [FromForm] int availWidth, [FromForm] string vendor,
                                 [FromForm] string user,
                                 [FromForm] long logTime, [FromForm] RequestJson[] logData)
    {
        // The client info is taken from the current request and token for this call only.
        var info = HttpContext.Request.GetClientInfo(GetAccessToken());
        // This passes PageAction with PageActionType.Info, so the loop writes an info entry for
        // each item.
        await LogSaveThreadAsync(info, title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, ClientLogType.PageAction, PageActionType.Info, logData);
        // An empty logData array also ends here with success, since LogSaveThreadAsync returns
        // early on it.
        return new UsefulData();
    }
    /// <summary>
    /// 记录客户端日志记录-Warn。
    /// </summary>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">日志发生时间</param>
    /// <param name="logData">日志内容</param>
    /// <returns></returns>
    [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
    [ArgumentRule("user", "操作人", 1, 50, false)]
    [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
    public async Task<object> Warn([FromForm] string? title,
                                 [FromForm] string url, [FromForm] string referrer, [FromForm] string platform, [FromForm] int availHeight, [FromForm] int availWidth, [FromForm] string vendor,
                                 [FromForm] string user,
                                 [FromForm] long logTime, [FromForm] RequestJson[] logData)
    {
        // The client info is taken from the current request and token for this call only.
        var info = HttpContext.Request.GetClientInfo(GetAccessToken());
        // This passes PageAction with PageActionType.Warn, so the loop writes a warning entry for
        // each item.
        await LogSaveThreadAsync(info, title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, ClientLogType.PageAction, PageActionType.Warn, logData);
        // A failure inside the batch does not change this result. It is reported through LogError
        // or the console instead.
        return new UsefulData();
    }
    /// <summary>
    /// 记录客户端日志记录-Error。
    /// </summary>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">日志发生时间</param>
    /// <param name="logData">日志内容</param>
    /// <returns></returns>
    [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
    [ArgumentRule("user", "操作人", 1, 50, false)]
    [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
    public async Task<object> Error([FromForm] string? title,
                                 [FromForm] string url, [FromForm] string referrer, [FromForm] string platform, [FromForm] int availHeight, [FromForm] int availWidth, [FromForm] string vendor,
                                 [FromForm] string user,
                                 [FromForm] long logTime, [FromForm] RequestJson[] logData)
    {
        // The client info is taken from the current request and token for this call only.
        var info = HttpContext.Request.GetClientInfo(GetAccessToken());
        // This passes PageAction with PageActionType.Error, so the loop writes an error entry for
        // each item.
        await LogSaveThreadAsync(info, title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, ClientLogType.PageAction, PageActionType.Error, logData);
        // The empty UsefulData signals only that the request was handled, not how many records
        // were stored.
        return new UsefulData();
    }
    /// <summary>
    /// 记录客户端日志记录-PageView。
    /// </summary>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">日志发生时间</param>
    /// <param name="logData">日志内容</param>
    /// <returns></returns>
    [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
    [ArgumentRule("user", "操作人", 1, 50, false)]
    [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
    public async Task<object> PageView([FromForm] string? title,
                                 [FromForm] string url,
                                 [FromForm] string referrer,
                                 [FromForm] string platform,
                                 [FromForm] int availHeight,
                                 [FromForm] int availWidth,
                                 [FromForm] string vendor,
                                 [FromForm] string user,
                                 [FromForm] long logTime,
                                 [FromForm] RequestJson[] logData)
    {
        // The client info is taken from the current request and token for this call only.
        var info = HttpContext.Request.GetClientInfo(GetAccessToken());
        // PageActionType.None is passed because the action type is read only in the PageAction
        // branch. For PageView it has no effect, and each record goes to the PageView call on the
        // service.
        await LogSaveThreadAsync(info, title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, ClientLogType.PageView, PageActionType.None, logData);
        return new UsefulData();
    }
    /// <summary>
    /// 记录客户端日志记录-PageEvent。
    /// </summary>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">日志发生时间</param>
    /// <param name="logData">日志内容</param>
    /// <returns></returns>
    [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
    [ArgumentRule("user", "操作人", 1, 50, false)]
    [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
    public async Task<object> PageEvent([FromForm] string? title,
                                 [FromForm] string url,
                                 [FromForm] string referrer,
                                 [FromForm] string platform,
                                 [FromForm] int availHeight,
                                 [FromForm] int availWidth,
                                 [FromForm] string vendor,
                                 [FromForm] string user,
                                 [FromForm] long logTime,
                                 [FromForm] RequestJson[] logData)
    {
        var info = HttpContext.Request.GetClientInfo(GetAccessToken());
        // PageEvent records go to the service's PageEvent call. The action type is ignored outside
        // the PageAction branch.
        await LogSaveThreadAsync(info, title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, ClientLogType.PageEvent, PageActionType.None, logData);
        return new UsefulData();
    }
    /// <summary>
    /// 记录客户端日志记录-PageTiming。
    /// </summary>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">日志发生时间</param>
    /// <param name="logData">日志内容</param>
    /// <returns></returns>
    [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
    [ArgumentRule("user", "操作人", 1, 50, false)]
    [ArgumentRule("logData", "日志内容", typeof(RequestJson), true)]
    public async Task<object> PageTiming([FromForm] string? title,
                                 [FromForm] string url,
                                 [FromForm] string referrer,
                                 [FromForm] string platform,
                                 [FromForm] int availHeight,
                                 [FromForm] int availWidth,
                                 [FromForm] string vendor,
                                 [FromForm] string user,
                                 [FromForm] long logTime,
                                 [FromForm] RequestJson logData)
    {
        // Unlike the other actions, this one takes a single RequestJson, and its ArgumentRule
        // declares that single type rather than an array.
        var info = HttpContext.Request.GetClientInfo(GetAccessToken());

        // The single record binds to the params parameter, which wraps it in a one-element array,
        // so the loop runs exactly once.
        await LogSaveThreadAsync(info, title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, ClientLogType.PageTiming, PageActionType.None, logData);

        return new UsefulData();
    }
    /// <summary>
    /// 记录客户端日志记录-PageMemory。
    /// </summary>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">日志发生时间</param>
    /// <param name="logData">日志内容</param>
    /// <returns></returns>
    [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
    [ArgumentRule("user", "操作人", 1, 50, false)]
    [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
    public async Task<object> PageMemory([FromForm] string? title,
                                 [FromForm] string url,
                                 [FromForm] string referrer,
                                 [FromForm] string platform,
                                 [FromForm] int availHeight,
                                 [FromForm] int availWidth,
                                 [FromForm] string vendor,
                                 [FromForm] string user,
                                 [FromForm] long logTime,
                                 [FromForm] RequestJson[] logData)
    {
        var info = HttpContext.Request.GetClientInfo(GetAccessToken());
        // The action name differs from the type passed: ClientMemory is sent, and the loop maps it
        // to the service's PageMemory call.
        await LogSaveThreadAsync(info, title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, ClientLogType.ClientMemory, PageActionType.None, logData);

        return new UsefulData();
    }
    /// <summary>
    /// 记录客户端日志记录-PageEntry。
    /// </summary>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">日志发生时间</param>
    /// <param name="logData">日志内容</param>
    /// <returns></returns>
    [ArgumentRule("logTime", "日志发生时间", typeof(long), true)]
    [ArgumentRule("user", "操作人", 1, 50, false)]
    [ArgumentRule("logData", "日志内容", typeof(RequestJson[]), true)]
    public async Task<object> PageEntry([FromForm] string? title,
                                 [FromForm] string url,
                                 [FromForm] string referrer,
                                 [FromForm] string platform,
                                 [FromForm] int availHeight,
                                 [FromForm] int availWidth,
                                 [FromForm] string vendor,
                                 [FromForm] string user,
                                 [FromForm] long logTime,
                                 [FromForm] RequestJson[] logData)
    {
        var info = HttpContext.Request.GetClientInfo(GetAccessToken());
        // PerformanceEntry is sent, and the loop maps it to the service's PageEntry call. A new
        // type needs a case in both places.
        await LogSaveThreadAsync(info, title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, ClientLogType.PerformanceEntry, PageActionType.None, logData);
        return new UsefulData();
    }
    #endregion

    #region Tools
    /// <summary>
    /// 日志异步批量保存线程-LoggerDay
    /// </summary>
    /// <param name="info">info</param>
    /// <param name="title">事件标题</param>
    /// <param name="url">页面url</param>
    /// <param name="referrer">引用</param>
    /// <param name="platform">基础信息（例如：浏览器名称及版本, 操作系统名称及版本, 设备类型等）</param>
    /// <param name="availHeight">页面高度</param>
    /// <param name="availWidth">页面宽度</param>
    /// <param name="vendor">浏览器引擎</param>
    /// <param name="user">operator</param>
    /// <param name="logTime">时间戳</param>
    /// <param name="logType">typeof(日志类型)</param>
    /// <param name="pageLogType">事件类型</param>
    /// <param name="logs">logs</param>
    /// <returns></returns>
    private async Task LogSaveThreadAsync(IRequestClientInfo info, string? title, string url, string referrer, string platform, int availHeight, int availWidth, string vendor, long logTime, string user, ClientLogType logType, PageActionType pageLogType, params RequestJson[] logs)
    {
        // A null or empty batch returns before the service is resolved or a capture is begun.
        // Nothing is logged, and the caller still sees success.
        if (logs == null || logs.Length == 0)
        {
            return;
        }
        // Resolved on each call through the base controller, so the service must be registered
        // with whatever GetService consults.
        var clientLogSvr = GetService<IClientLogService>();
        if (clientLogSvr == null)
        {
            // When the service is missing, only an L601 entry carrying the interface's full type
            // name is written. The batch is dropped.
            LogError(ResultCode.L601, typeof(IClientLogService).FullName!);
            return;
        }
        // The work runs on the thread pool, but the await means the request still waits for it.
        // The lambda captures the service, the request values and the batch.
        await Task.Run(async () =>
        {
            try
            {
                // Every record written in the loop falls between this call and CommitCapture
                // below. The commit also runs after a failure, because it sits in its own try
                // block.
                clientLogSvr.BeginCapture();
                foreach (var log in logs)
                {
                    // logType and pageLogType are the same for every record, so each iteration
                    // takes the same branch. Only log changes from one pass to the next.
                    switch (logType)
                    {
                        case ClientLogType.PageAction:
                            switch (pageLogType)
                            {
                                // None and Custom write nothing and log nothing. A PageAction
                                // batch with either value is skipped record by record without any
                                // trace.
                                case PageActionType.None:
                                case PageActionType.Custom:
                                    break;
                                case PageActionType.Debug:
                                    // Every service call gets the same page and client fields;
                                    // only the record differs. The same holds for the other
                                    // branches below.
                                    clientLogSvr.Debug(title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, info, log);
                                    break;
                                case PageActionType.Info:
                                    clientLogSvr.Info(title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, info, log);
                                    break;
                                case PageActionType.Warn:
                                    clientLogSvr.Warn(title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, info, log);
                                    break;
                                case PageActionType.Error:
                                    clientLogSvr.Error(title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, info, log);
                                    break;
                            }
                            break;
                        case ClientLogType.ClientMemory:
                            // ClientMemory maps to the service's PageMemory call. It is the only
                            // type sent by the PageMemory action.
                            clientLogSvr.PageMemory(title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, info, log);
                            break;
                        case ClientLogType.PageEvent:
                            clientLogSvr.PageEvent(title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, info, log);
                            break;
                        case ClientLogType.PageTiming:
                            clientLogSvr.PageTiming(title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, info, log);
                            break;
                        case ClientLogType.PageView:
                            clientLogSvr.PageView(title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, info, log);
                            break;
                        case ClientLogType.PerformanceEntry:
                            // PerformanceEntry maps to the service's PageEntry call. It is the
                            // only type sent by the PageEntry action.
                            clientLogSvr.PageEntry(title, url, referrer, platform, availHeight, availWidth, vendor, logTime, user, info, log);
                            break;
                        // Log already returns early on None, so this branch is reached by any
                        // ClientLogType value not matched above. It writes one L501 entry per
                        // record, each carrying that record's JSON and the client URL.
                        default:
                            LogError(ResultCode.L501, "UILogLevelTypes", log.ToString(true), info.URL);
                            break;
                    }
                }
            }
            catch (System.Exception exOut)
            {
                // An exception stops the loop, so the records after the failing one are not
                // written. It is printed to the console rather than sent through LogError.
                System.Console.WriteLine("LogSaveThreadAsync=>" + exOut);
            }
            try
            {
                // Runs after both a finished loop and a failed one, so the records written before
                // a failure still go through the commit.
                clientLogSvr.CommitCapture(2000);
            }
            catch (System.Exception ex)
            {
                // A failed commit is logged as L208 with only the exception message. The work
                // still goes on to the exception handling below.
                LogError(ResultCode.L208, ex.Message);
            }
            // Taken from the client info built from the access token at the start of the action.
            string? sessionId = info.SessionId;
            // Handle is passed as the callback, and the session id is passed with the
            // null-forgiving operator, so no compiler check stops a null value. This runs inside
            // Task.Run, after the capture has been committed.
            await HttpContext.HandleExceptionAsync(Handle, sessionId!);
        });
    }
    /// <summary>
    /// Prints every exception object in the list and reports handling with
    /// ExceptionHandleResult(true, null). An empty list prints nothing and returns the same result.
    /// </summary>
    private ExceptionHandleResult Handle(ExceptionObject[] list)
    {
        foreach (var item in list)
        {
            // Each line starts with the server's local time formatted as yyyy-MM-dd HH:mm:ss,
            // followed by the exception message only, without a stack trace.
            System.Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss}-ClientLogApi异常：{item.Message}");
        }
        return new ExceptionHandleResult(true, null);
    }
    #endregion
}
