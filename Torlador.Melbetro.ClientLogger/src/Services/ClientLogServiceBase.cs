/*
 * Defines the shared entry points for client logs. Nine public methods each turn one browser
 * report into a typed log and pass it to the abstract CaptureLog, and subclasses decide where logs
 * go and how batches are begun, cancelled and committed. Each entry method first tests LogLevel,
 * and page-action methods also test PageLogLevel. It then converts the request JSON, overwrites
 * page and device fields with the explicit arguments, marks the log for insert and captures it
 * under the default key. Dispose commits any open default-key batch before base disposal.
 */
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.ClientLogger.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Extensions;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;
using System;

namespace Torlador.Melbetro.ClientLogger.Services
{
    /// <summary>
    /// 客户端日志实现抽象基类，<br />
    /// 参考文档：<br />
    /// 
    /// <a href="https://developer.mozilla.org/en-US/docs/Web/API/Performance_API">Performance API</a>
    /// 
    /// </summary>
    public abstract class ClientLogServiceBase : BaseService, IClientLogService
    {

        /// <summary>
        /// 请求客户端日志接口
        /// </summary>
        /// <param name="key">分布式锁键</param>
        /// <param name="log">日志数据</param>
        /// <param name="info">请求方客户端信息</param>
        public abstract void CaptureLog(ClientLogBase log, IRequestClientInfo info, string key = null);
        /// <summary>
        /// 请求客户端日志批量提交（开始）
        /// </summary>
        public abstract void BeginCapture(String key = null);
        /// <summary>
        /// 请求客户端日志批量提交（取消）
        /// </summary>
        public abstract void CancelCapture(String key = null);
        /// <summary>
        /// 请求客户端日志批量提交完成
        /// </summary>
        /// <param name="sleep">阻塞的毫秒数</param>
        public abstract void CommitCapture(Int32 sleep = 0, String key = null);

        /// <summary>
        /// 生命周期（不同用户加锁）
        /// </summary>
        public override ServiceLifeScope LifeScope { get { return ServiceLifeScope.OperationProxy; } }

        /// <summary>
        /// 客户端日志等级
        /// </summary>
        public ClientLogType LogLevel
        {
            // A flag set of enabled log kinds; each entry method tests its own bit. For example, a
            // value without the PageView bit makes PageView return at once. There is no
            // initializer, so it holds the enum's default until a subclass constructor sets it.
            get;
            set;
        }

        /// <summary>
        /// 页面日志等级
        /// </summary>
        public PageActionType PageLogLevel
        {
            // A flag set of enabled page-action levels, read only by Debug, Info, Warn and Error.
            // It starts as All, but the database and Redis service constructors overwrite it with
            // their pageLogLevel argument, which defaults to Warn | Error.
            get;
            set;
        } = PageActionType.All;
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="isDebug">是否调试模式，默认值为：false。</param>
        public ClientLogServiceBase(bool isDebug) : base(isDebug)
        {

        }

        /// <summary>
        /// 调试日志
        /// </summary>
        /// <param name="title">页面标题</param>
        /// <param name="url">页面地址</param>
        /// <param name="referrer">上级页面</param>
        /// <param name="platform">平台</param>
        /// <param name="availHeight">设备高度</param>
        /// <param name="availWidth">设备宽度</param>
        /// <param name="vendor">微览器供应商名称</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="user">日志触发用户</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="logData">日志数据</param>
        public void Debug(String title, string url, string referrer, string platform, int availHeight, int availWidth, string vendor, Int64 logTime, string user, IRequestClientInfo info, RequestJson logData)
        {
            // Page-action logs need the PageAction bit. For example, if LogLevel holds only
            // PageView, the AND here is zero and the report is dropped without being logged.
            if ((this.LogLevel & ClientLogType.PageAction) == 0)
            {
                return;
            }

            // The level bit is checked second, so a debug report needs both PageAction in LogLevel
            // and Debug in PageLogLevel. With the constructors' default mask of Warn | Error,
            // debug reports are dropped.
            if ((this.PageLogLevel & PageActionType.Debug) == 0)
            {
                return;
            }

            // The JSON body is converted first, so the explicit arguments assigned next overwrite
            // any fields of the same name that it filled.
            var log = new BizJsonObject<PageActionLog>(logData).ConvertToObject<PageActionLog>();
            log.Title = title;
            log.URL = url;
            log.Referrer = referrer;
            log.Platform = platform;
            log.AvailHeight = availHeight;
            log.AvailWidth = availWidth;
            log.Vendor = vendor;
            // logTime arrives as a numeric timestamp and is turned into a DateTime by the
            // ToDateTime extension.
            log.LogTime = logTime.ToDateTime();
            // The raw request JSON is kept as text, and a null body is stored as an empty string.
            log.OriginData = logData == null ? "" : logData.ToString(true);
            // Only the four page-action methods assign LogType; the other entry methods leave it
            // untouched.
            log.LogType = ClientLogType.PageAction;

            // A user read from the JSON body takes precedence, and the user argument only fills a
            // null or empty value.
            if (string.IsNullOrEmpty(log.User))
            {
                log.User = user;
            }

            // The log is marked for insert before capture, because CaptureLog may save it
            // immediately rather than batching it.
            log.SetState(ObjectStateType.Insert);

            // No key is passed, so the log joins the batch under the subclass's default GUID key
            // if one is open, and otherwise follows the subclass's direct path.
            this.CaptureLog(log, info);
        }

        /// <summary>
        /// 信息日志
        /// </summary>
        /// <param name="title">页面标题</param>
        /// <param name="url">页面地址</param>
        /// <param name="referrer">上级页面</param>
        /// <param name="platform">平台</param>
        /// <param name="availHeight">设备高度</param>
        /// <param name="availWidth">设备宽度</param>
        /// <param name="vendor">微览器供应商名称</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="user">日志触发用户</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="logData">日志数据</param>
        public void Info(String title, string url, string referrer, string platform, int availHeight, int availWidth, string vendor, Int64 logTime, string user, IRequestClientInfo info, RequestJson logData)
        {
            if ((this.LogLevel & ClientLogType.PageAction) == 0)
            {
                return;
            }

            // Info reports need the Info bit, and the constructors' default mask of Warn | Error
            // filters them out.
            if ((this.PageLogLevel & PageActionType.Info) == 0)
            {
                return;
            }

            var log = new BizJsonObject<PageActionLog>(logData).ConvertToObject<PageActionLog>();
            log.Title = title;
            log.URL = url;
            log.Referrer = referrer;
            log.Platform = platform;
            log.AvailHeight = availHeight;
            log.AvailWidth = availWidth;
            log.Vendor = vendor;
            log.LogTime = logTime.ToDateTime();
            log.OriginData = logData == null ? "" : logData.ToString(true);
            log.LogType = ClientLogType.PageAction;

            if (string.IsNullOrEmpty(log.User))
            {
                log.User = user;
            }

            log.SetState(ObjectStateType.Insert);

            // Captured under the default key, after the same field filling, user fallback and
            // insert marking as Debug.
            this.CaptureLog(log, info);
        }

        /// <summary>
        /// 警告日志
        /// </summary>
        /// <param name="title">页面标题</param>
        /// <param name="url">页面地址</param>
        /// <param name="referrer">上级页面</param>
        /// <param name="platform">平台</param>
        /// <param name="availHeight">设备高度</param>
        /// <param name="availWidth">设备宽度</param>
        /// <param name="vendor">微览器供应商名称</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="user">日志触发用户</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="logData">日志数据</param>
        public void Warn(String title, string url, string referrer, string platform, int availHeight, int availWidth, string vendor, Int64 logTime, string user, IRequestClientInfo info, RequestJson logData)
        {
            if ((this.LogLevel & ClientLogType.PageAction) == 0)
            {
                return;
            }

            // With the default mask this check passes, since (Warn | Error) & Warn = Warn, which
            // is non-zero.
            if ((this.PageLogLevel & PageActionType.Warn) == 0)
            {
                return;
            }

            var log = new BizJsonObject<PageActionLog>(logData).ConvertToObject<PageActionLog>();
            log.Title = title;
            log.URL = url;
            log.Referrer = referrer;
            log.Platform = platform;
            log.AvailHeight = availHeight;
            log.AvailWidth = availWidth;
            log.Vendor = vendor;
            log.LogTime = logTime.ToDateTime();
            log.OriginData = logData == null ? "" : logData.ToString(true);
            log.LogType = ClientLogType.PageAction;

            if (string.IsNullOrEmpty(log.User))
            {
                log.User = user;
            }

            log.SetState(ObjectStateType.Insert);

            this.CaptureLog(log, info);
        }

        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="title">页面标题</param>
        /// <param name="url">页面地址</param>
        /// <param name="referrer">上级页面</param>
        /// <param name="platform">平台</param>
        /// <param name="availHeight">设备高度</param>
        /// <param name="availWidth">设备宽度</param>
        /// <param name="vendor">微览器供应商名称</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="user">日志触发用户</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="logData">日志数据</param>
        public void Error(String title, string url, string referrer, string platform, int availHeight, int availWidth, string vendor, Int64 logTime, string user, IRequestClientInfo info, RequestJson logData)
        {
            if ((this.LogLevel & ClientLogType.PageAction) == 0)
            {
                return;
            }

            // Error is the other level enabled by default, so Warn and Error reports are the
            // page-action logs kept unless PageLogLevel is changed.
            if ((this.PageLogLevel & PageActionType.Error) == 0)
            {
                return;
            }

            var log = new BizJsonObject<PageActionLog>(logData).ConvertToObject<PageActionLog>();
            log.Title = title;
            log.URL = url;
            log.Referrer = referrer;
            log.Platform = platform;
            log.AvailHeight = availHeight;
            log.AvailWidth = availWidth;
            log.Vendor = vendor;
            log.LogTime = logTime.ToDateTime();
            log.OriginData = logData == null ? "" : logData.ToString(true);
            log.LogType = ClientLogType.PageAction;

            if (string.IsNullOrEmpty(log.User))
            {
                log.User = user;
            }

            log.SetState(ObjectStateType.Insert);

            this.CaptureLog(log, info);
        }

        /// <summary>
        /// 页面视图日志
        /// </summary>
        /// <param name="title">页面标题</param>
        /// <param name="url">页面地址</param>
        /// <param name="referrer">上级页面</param>
        /// <param name="platform">平台</param>
        /// <param name="availHeight">设备高度</param>
        /// <param name="availWidth">设备宽度</param>
        /// <param name="vendor">微览器供应商名称</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="user">日志触发用户</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="logData">日志数据</param>
        public void PageView(String title, string url, string referrer, string platform, int availHeight, int availWidth, string vendor, Int64 logTime, string user, IRequestClientInfo info, RequestJson logData)
        {
            // Page-view logs are gated only by the PageView bit in LogLevel; PageLogLevel does not
            // apply here.
            if ((this.LogLevel & ClientLogType.PageView) == 0)
            {
                return;
            }

            // The body becomes a PageViewLog, the type the delete service removes by creation time
            // alone.
            var log = new BizJsonObject<PageViewLog>(logData).ConvertToObject<PageViewLog>();
            log.Title = title;
            log.URL = url;
            log.Referrer = referrer;
            log.Platform = platform;
            log.AvailHeight = availHeight;
            log.AvailWidth = availWidth;
            log.Vendor = vendor;
            log.LogTime = logTime.ToDateTime();
            log.OriginData = logData == null ? "" : logData.ToString(true);

            if (string.IsNullOrEmpty(log.User))
            {
                log.User = user;
            }

            log.SetState(ObjectStateType.Insert);

            this.CaptureLog(log, info);
        }

        /// <summary>
        /// 页面事件日志
        /// </summary>
        /// <param name="title">页面标题</param>
        /// <param name="url">页面地址</param>
        /// <param name="referrer">上级页面</param>
        /// <param name="platform">平台</param>
        /// <param name="availHeight">设备高度</param>
        /// <param name="availWidth">设备宽度</param>
        /// <param name="vendor">微览器供应商名称</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="user">日志触发用户</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="logData">日志数据</param>
        public void PageEvent(String title, string url, string referrer, string platform, int availHeight, int availWidth, string vendor, Int64 logTime, string user, IRequestClientInfo info, RequestJson logData)
        {
            // Gated only by the PageEvent bit, and otherwise following the same flow as PageView
            // with a PageEventLog.
            if ((this.LogLevel & ClientLogType.PageEvent) == 0)
            {
                return;
            }

            var log = new BizJsonObject<PageEventLog>(logData).ConvertToObject<PageEventLog>();
            log.Title = title;
            log.URL = url;
            log.Referrer = referrer;
            log.Platform = platform;
            log.AvailHeight = availHeight;
            log.AvailWidth = availWidth;
            log.Vendor = vendor;
            log.LogTime = logTime.ToDateTime();
            log.OriginData = logData == null ? "" : logData.ToString(true);

            if (string.IsNullOrEmpty(log.User))
            {
                log.User = user;
            }

            log.SetState(ObjectStateType.Insert);

            this.CaptureLog(log, info);
        }

        /// <summary>
        /// 页面计时日志
        /// </summary>
        /// <param name="title">页面标题</param>
        /// <param name="url">页面地址</param>
        /// <param name="referrer">上级页面</param>
        /// <param name="platform">平台</param>
        /// <param name="availHeight">设备高度</param>
        /// <param name="availWidth">设备宽度</param>
        /// <param name="vendor">微览器供应商名称</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="user">日志触发用户</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="logData">日志数据</param>
        public void PageTiming(String title, string url, string referrer, string platform, int availHeight, int availWidth, string vendor, Int64 logTime, string user, IRequestClientInfo info, RequestJson logData)
        {
            // Gated only by the PageTiming bit in LogLevel.
            if ((this.LogLevel & ClientLogType.PageTiming) == 0)
            {
                return;
            }

            // The body becomes a PageTimingLog, which the database service inserts into that
            // type's table on commit.
            var log = new BizJsonObject<PageTimingLog>(logData).ConvertToObject<PageTimingLog>();
            log.Title = title;
            log.URL = url;
            log.Referrer = referrer;
            log.Platform = platform;
            log.AvailHeight = availHeight;
            log.AvailWidth = availWidth;
            log.Vendor = vendor;
            log.LogTime = logTime.ToDateTime();
            log.OriginData = logData == null ? "" : logData.ToString(true);

            if (string.IsNullOrEmpty(log.User))
            {
                log.User = user;
            }

            log.SetState(ObjectStateType.Insert);

            this.CaptureLog(log, info);
        }

        /// <summary>
        /// 页面内存日志
        /// </summary>
        /// <param name="title">页面标题</param>
        /// <param name="url">页面地址</param>
        /// <param name="referrer">上级页面</param>
        /// <param name="platform">平台</param>
        /// <param name="availHeight">设备高度</param>
        /// <param name="availWidth">设备宽度</param>
        /// <param name="vendor">微览器供应商名称</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="user">日志触发用户</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="logData">日志数据</param>
        public void PageMemory(String title, string url, string referrer, string platform, int availHeight, int availWidth, string vendor, Int64 logTime, string user, IRequestClientInfo info, RequestJson logData)
        {
            // The gate here is the ClientMemory bit, and the body becomes a ClientMemoryLog.
            if ((this.LogLevel & ClientLogType.ClientMemory) == 0)
            {
                return;
            }

            var log = new BizJsonObject<ClientMemoryLog>(logData).ConvertToObject<ClientMemoryLog>();
            log.Title = title;
            log.URL = url;
            log.Referrer = referrer;
            log.Platform = platform;
            log.AvailHeight = availHeight;
            log.AvailWidth = availWidth;
            log.Vendor = vendor;
            log.LogTime = logTime.ToDateTime();
            log.OriginData = logData == null ? "" : logData.ToString(true);

            if (string.IsNullOrEmpty(log.User))
            {
                log.User = user;
            }

            log.SetState(ObjectStateType.Insert);

            this.CaptureLog(log, info);
        }

        /// <summary>
        /// 页面输入日志
        /// </summary>
        /// <param name="title">页面标题</param>
        /// <param name="url">页面地址</param>
        /// <param name="referrer">上级页面</param>
        /// <param name="platform">平台</param>
        /// <param name="availHeight">设备高度</param>
        /// <param name="availWidth">设备宽度</param>
        /// <param name="vendor">微览器供应商名称</param>
        /// <param name="logTime">日志时间</param>
        /// <param name="user">日志触发用户</param>
        /// <param name="info">请求方客户端信息</param>
        /// <param name="logData">日志数据</param>
        public void PageEntry(String title, string url, string referrer, string platform, int availHeight, int availWidth, string vendor, Int64 logTime, string user, IRequestClientInfo info, RequestJson logData)
        {
            // The gate here is the PerformanceEntry bit, and the body becomes a
            // PerformanceEntryLog.
            if ((this.LogLevel & ClientLogType.PerformanceEntry) == 0)
            {
                return;
            }

            var log = new BizJsonObject<PerformanceEntryLog>(logData).ConvertToObject<PerformanceEntryLog>();
            log.Title = title;
            log.URL = url;
            log.Referrer = referrer;
            log.Platform = platform;
            log.AvailHeight = availHeight;
            log.AvailWidth = availWidth;
            log.Vendor = vendor;
            log.LogTime = logTime.ToDateTime();
            log.OriginData = logData == null ? "" : logData.ToString(true);

            if (string.IsNullOrEmpty(log.User))
            {
                log.User = user;
            }

            log.SetState(ObjectStateType.Insert);

            // Captured under the default key, in the same way as every other entry method.
            this.CaptureLog(log, info);
        }

        /// <summary>
        /// 获取请求上下文环境数据
        /// </summary>
        /// <param name="key">键</param>
        /// <returns></returns>
        public T GetData<T>(string key)
        {
            // Casts whatever the base stores under key to T. The subclasses treat a null result as
            // meaning no batch is open.
            return (T)base.GetData(key);
        }

        /// <summary>
        /// 获取请求上下文环境数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="proxcy">生命周期内</param>
        /// <returns></returns>
        public T GetData<T>(string key, ServiceLifeScope proxcy)
        {
            // The scope-aware overload. Every batch method of the subclasses calls it with
            // OperationProxy, the same scope LifeScope reports.
            return (T)base.GetData(key, proxcy);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public override void Dispose()
        {
            // Commits with no delay and the default key, so a default-key batch that was begun but
            // never committed is written out at disposal. Batches under other keys are not
            // committed here.
            this.CommitCapture();

            // Base disposal runs only after the commit returns, and it is skipped if the commit
            // throws.
            base.Dispose();
        }
    }
}
