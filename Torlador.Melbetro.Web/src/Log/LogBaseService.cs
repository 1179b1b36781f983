/*
 * Turns client-side log payloads into typed log records and hands each one to CaptureLog, which
 * subclasses implement to store or batch it. Each level-specific entry method first tests its own
 * bit in the LogLevel flags and returns early when that bit is clear. It then converts the JSON
 * payload, fills project, time, source, user and original data, and marks the record New. WebApi
 * builds its record from request and response values instead of JSON, and Log<T> forwards a record
 * the caller has already built. BeginCapture, CancelCapture and CommitCapture let a subclass batch
 * records between an open and a commit.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using static Torlador.Melbetro.ExtendMethods;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Rpc;
using Torlador.Melbetro.Web.Core;
using System;

namespace Torlador.Melbetro.Web.Log
{
    /// <summary>
    /// 机器日志 服务 基类 实现 IUILogService 接口
    /// 对象级日志处理
    /// </summary>
    public abstract class LogBaseService : BaseService, IUILogService
    {
        /// <summary>
        /// One instance for the process (the registry refuses a thread-scoped global service); batches opened by
        /// BeginCapture are kept per calling thread (data of the Thread scope), so CaptureLog on another thread skips the buffer.
        /// </summary>
        public override ServiceProxcy LifeScope => ServiceProxcy.Sington;

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        /// <summary>
        /// Flag set checked by the level-specific entry methods; for example, with Error | Info
        /// set, Debug returns at once while Info and Error proceed. Log&lt;T&gt; does not consult
        /// it.
        /// </summary>
        public UILogLevelTypes LogLevel
        {
            get; set;
        }
        public abstract void CaptureLog(UILogBase log, RequestClientInfo info, string key = null);

        public abstract void BeginCapture(string key = null);

        public abstract void CancelCapture(string key = null);

        public abstract void CommitCapture(int sleep = 0, string key = null);

        /// <summary>
        /// Runs once, before the first use of the class, so all seven log types are passed to
        /// MyType.CacheInLocal before any record is converted or stored.
        /// </summary>
        static LogBaseService()
        {
            MyType.CacheInLocal<ClientMemoryLog>();
            MyType.CacheInLocal<PageEventLog>();
            MyType.CacheInLocal<PageLog>();
            MyType.CacheInLocal<PageTimingLog>();
            MyType.CacheInLocal<PageViewLog>();
            MyType.CacheInLocal<PerformanceEntryLog>();
            MyType.CacheInLocal<WebApiLog>();
        }

        protected LogBaseService() : base(false)
        {
        }

        /// <summary>
        /// Builds a PageLog and stamps Debug on it. Project and user from the payload win, and
        /// appId and user fill them only when the payload leaves them empty, while logTime and the
        /// source type always overwrite. CaptureLog is called with no key, so only a batch opened
        /// under the default key receives the record.
        /// </summary>
        public void Debug(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData)
        {
            if ((LogLevel & UILogLevelTypes.Debug) == 0) return;

            var log = logData.ConvertToObject<PageLog>();
            if (string.IsNullOrEmpty(log.ProjectId)) log.ProjectId = appId;
            log.LogTime = logTime;
            // OriginData keeps the raw JSON text, or an empty string when no payload was given.
            log.OriginData = logData == null ? "" : logData.ToString();

            log.LogType = LogSourceType.WebSite;
            log.LogLevel = UILogLevelTypes.Debug;
            if (string.IsNullOrEmpty(log.User)) log.User = user;
            log.SetState(ObjectStateType.New);

            CaptureLog(log, info);
        }

        /// <summary>
        /// Same steps as Debug, using the Info bit and level.
        /// </summary>
        public void Info(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData)
        {
            if ((LogLevel & UILogLevelTypes.Info) == 0) return;

            var log = logData.ConvertToObject<PageLog>();
            if (string.IsNullOrEmpty(log.ProjectId)) log.ProjectId = appId;
            log.LogTime = logTime;
            log.OriginData = logData == null ? "" : logData.ToString();

            log.LogType = LogSourceType.WebSite;
            log.LogLevel = UILogLevelTypes.Info;
            if (string.IsNullOrEmpty(log.User)) log.User = user;
            log.SetState(ObjectStateType.New);

            CaptureLog(log, info);
        }

        public void Warn(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData)
        {
            if ((LogLevel & UILogLevelTypes.Warn) == 0) return;

            var log = logData.ConvertToObject<PageLog>();
            if (string.IsNullOrEmpty(log.ProjectId)) log.ProjectId = appId;
            log.LogTime = logTime;
            log.OriginData = logData == null ? "" : logData.ToString();

            log.LogType = LogSourceType.WebSite;
            log.LogLevel = UILogLevelTypes.Warn;
            if (string.IsNullOrEmpty(log.User)) log.User = user;
            log.SetState(ObjectStateType.New);

            CaptureLog(log, info);
        }

        public void Error(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData)
        {
            if ((LogLevel & UILogLevelTypes.Error) == 0) return;

            var log = logData.ConvertToObject<PageLog>();
            if (string.IsNullOrEmpty(log.ProjectId)) log.ProjectId = appId;
            log.LogTime = logTime;
            log.OriginData = logData == null ? "" : logData.ToString();

            log.LogType = LogSourceType.WebSite;
            log.LogLevel = UILogLevelTypes.Error;
            if (string.IsNullOrEmpty(log.User)) log.User = user;
            log.SetState(ObjectStateType.New);

            CaptureLog(log, info);
        }

        /// <summary>
        /// PageView, PageEvent, PageTiming, PageMemory and PageEntry follow the Debug steps with
        /// their own record type and flag, but set no LogLevel on the record.
        /// </summary>
        public void PageView(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData)
        {
            if ((LogLevel & UILogLevelTypes.PageView) == 0) return;

            var log = logData.ConvertToObject<PageViewLog>();
            if (string.IsNullOrEmpty(log.ProjectId)) log.ProjectId = appId;
            log.LogTime = logTime;
            log.OriginData = logData == null ? "" : logData.ToString();

            log.LogType = LogSourceType.WebSite;
            if (string.IsNullOrEmpty(log.User)) log.User = user;
            log.SetState(ObjectStateType.New);

            CaptureLog(log, info);
        }

        public void PageEvent(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData)
        {
            if ((LogLevel & UILogLevelTypes.PageEvent) == 0) return;

            var log = logData.ConvertToObject<PageEventLog>();
            if (string.IsNullOrEmpty(log.ProjectId)) log.ProjectId = appId;
            log.LogTime = logTime;
            log.OriginData = logData == null ? "" : logData.ToString();

            log.LogType = LogSourceType.WebSite;
            if (string.IsNullOrEmpty(log.User)) log.User = user;
            log.SetState(ObjectStateType.New);

            CaptureLog(log, info);
        }

        public void PageTiming(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData)
        {
            if ((LogLevel & UILogLevelTypes.PageTiming) == 0) return;

            var log = logData.ConvertToObject<PageTimingLog>();
            if (string.IsNullOrEmpty(log.ProjectId)) log.ProjectId = appId;
            log.LogTime = logTime;
            log.OriginData = logData == null ? "" : logData.ToString();

            log.LogType = LogSourceType.WebSite;
            if (string.IsNullOrEmpty(log.User)) log.User = user;
            log.SetState(ObjectStateType.New);

            CaptureLog(log, info);
        }

        /// <summary>
        /// Gated by the ClientMemory flag and builds a ClientMemoryLog.
        /// </summary>
        public void PageMemory(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData)
        {
            if ((LogLevel & UILogLevelTypes.ClientMemory) == 0) return;

            var log = logData.ConvertToObject<ClientMemoryLog>();
            if (string.IsNullOrEmpty(log.ProjectId)) log.ProjectId = appId;
            log.LogTime = logTime;
            log.OriginData = logData == null ? "" : logData.ToString();

            log.LogType = LogSourceType.WebSite;
            if (string.IsNullOrEmpty(log.User)) log.User = user;
            log.SetState(ObjectStateType.New);

            CaptureLog(log, info);
        }

        /// <summary>
        /// Gated by the PerformanceEntry flag and builds a PerformanceEntryLog.
        /// </summary>
        public void PageEntry(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData)
        {
            if ((LogLevel & UILogLevelTypes.PerformanceEntry) == 0) return;

            var log = logData.ConvertToObject<PerformanceEntryLog>();
            if (string.IsNullOrEmpty(log.ProjectId)) log.ProjectId = appId;
            log.LogTime = logTime;
            log.OriginData = logData == null ? "" : logData.ToString();

            log.LogType = LogSourceType.WebSite;
            if (string.IsNullOrEmpty(log.User)) log.User = user;
            log.SetState(ObjectStateType.New);

            CaptureLog(log, info);
        }

        /// <summary>
        /// Builds a WebApiLog from raw values: LogTime is the current time as a short timestamp,
        /// StartTime and EndTime are long timestamps of the request and response, and bizFlag
        /// becomes Message.
        /// </summary>
        public void WebApi(string appId, string user, string bizFlag, DateTime requestTime, DateTime responeTime, string reqData, string repData, RequestClientInfo info)
        {
            if ((LogLevel & UILogLevelTypes.API) == 0) return;

            var log = new WebApiLog();
            if (string.IsNullOrEmpty(log.ProjectId)) log.ProjectId = appId;
            log.LogType = LogSourceType.WebSite;
            log.LogTime = DateTime.Now.ToShortTimeStamp();
            log.StartTime = requestTime.ToLongTimeStamp();
            log.EndTime = responeTime.ToLongTimeStamp();
            log.Message = bizFlag;
            // The response text passes through Deunicode before its length is measured, so the
            // limit applies to the converted text; a 60000-character result keeps its first 50000
            // characters plus the marker. The request text is stored without a limit.
            var msg = Helpers.StringHelper.Deunicode(repData == null ? "" : repData);
            log.ResponseData = msg.Length > 50000 ? msg.Substring(0, 50000) + "[内容超长,仅保留前50000个字符]" : msg; //限制50000字符
            log.RequestData = reqData == null ? "" : reqData;
            if (string.IsNullOrEmpty(log.User)) log.User = user;
            log.SetState(ObjectStateType.New);

            CaptureLog(log, info);
        }

        /// <summary>
        /// Forwards a record built by the caller without checking LogLevel; LogTime is filled with
        /// the current time only when it is still 0, and the state is forced to New.
        /// </summary>
        public void Log<T>(T data, RequestClientInfo info) where T : UILogBase
        {
            data.SetState(ObjectStateType.New);
            if (data.LogTime == 0) data.LogTime = DateTime.Now.ToShortTimeStamp();
            CaptureLog(data, info);
        }

        /// <summary>
        /// Hides the base GetData and casts its result through object. When the base returns null,
        /// a reference-type T yields null, which the subclass treats as no open batch; a stored
        /// value of another type throws InvalidCastException.
        /// </summary>
        public new T GetData<T>(string key)
        {
            return (T)(object)base.GetData(key);
        }

        /// <summary>
        /// Same cast, reading from the given scope; the Redis subclass passes Thread to reach the
        /// per-thread batch.
        /// </summary>
        public new T GetData<T>(string key, ServiceProxcy proxcy)
        {
            return (T)(object)base.GetData(key, proxcy);
        }
    }
}
