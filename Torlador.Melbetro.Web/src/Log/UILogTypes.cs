using System;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Web.Core;

namespace Torlador.Melbetro.Web.Log
{
    /// <summary>
    /// UI日志级别（位标志：日志服务的 LogLevel 决定记录哪些类别）
    /// </summary>
    [Flags]
    public enum UILogLevelTypes
    {
        [Text("未知")] Unknown = 0,
        [Text("调试")] Debug = 1,
        [Text("信息")] Info = 2,
        [Text("警告")] Warn = 4,
        [Text("错误")] Error = 8,
        [Text("接口")] API = 16,
        [Text("页面访问")] PageView = 32,
        [Text("页面事件")] PageEvent = 64,
        [Text("页面计时")] PageTiming = 128,
        [Text("客户端内存")] ClientMemory = 256,
        [Text("性能条目")] PerformanceEntry = 512,
        [Text("全部")] AllLog = Debug | Info | Warn | Error | API | PageView | PageEvent | PageTiming | ClientMemory | PerformanceEntry
    }

    /// <summary>
    /// UI日志表的列序（派生日志的列序排在 LogBaseMaxOrdinal 之后）
    /// </summary>
    public static class UILogConsts
    {
        public const int LogBaseMaxOrdinal = 202;
    }

    /// <summary>
    /// UI日志服务：前端日志、API日志按级别捕获，提交时写入存储（数据库或Redis）。
    /// </summary>
    public interface IUILogService : IService
    {
        UILogLevelTypes LogLevel { get; set; }
        void BeginCapture(string key = null);
        void CommitCapture(int sleep = 0, string key = null);
        void Debug(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData);
        void Info(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData);
        void Warn(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData);
        void Error(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData);
        void PageView(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData);
        void PageEvent(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData);
        void PageTiming(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData);
        void PageMemory(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData);
        void PageEntry(string appId, long logTime, string user, RequestClientInfo info, JsonObject logData);
        void WebApi(string appId, string user, string bizFlag, DateTime requestTime, DateTime responeTime, string reqData, string repData, RequestClientInfo info);
    }
}
