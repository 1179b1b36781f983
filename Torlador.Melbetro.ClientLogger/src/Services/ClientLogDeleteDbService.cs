/*
 * Deletes stored client logs created before a given time, one log table per method. The four
 * page-action methods also require an exact level match (Error, Warn, Info or Debug). The
 * page-view, page-event, memory, timing and performance-entry methods remove every row of their
 * type older than the cutoff. Each method passes a predicate to the inherited DeleteObjects, which
 * runs against the session given to the constructor. The service reports a Singleton life scope.
 */
using Torlador.Melbetro.ClientLogger.Core;
using Torlador.Melbetro.ClientLogger.Models;
using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.ClientLogger.Services
{
    /// <summary>
    /// 客户端日志数据库服务
    /// </summary>
    public class ClientLogDeleteDbService : BizBaseService, IClientLogDeleteService
    {
        /// <summary>
        /// 生命周期（加锁）
        /// </summary>
        public override ServiceLifeScope LifeScope { get { return ServiceLifeScope.Singleton; } }
        /// <summary>
        /// 数据库会话对象
        /// </summary>
        protected override IDBSession DbSession { get; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="DbSession">数据库会话对象</param>
        public ClientLogDeleteDbService(IDBSession DbSession) : base(false)
        {
            // The session is stored only here, and every delete method below works through it by
            // way of the inherited DeleteObjects.
            this.DbSession = DbSession;
        }

        /// <summary>
        /// 删除错误日志
        /// </summary>
        /// <param name="beforeDateTime">删除时间之前的记录时间</param>
        public void DeleteErrorLogs(DateTime beforeDateTime)
        {
            // The time comparison is strict, so a row created exactly at beforeDateTime is kept.
            // For example, with a cutoff of 12:00, an error log from 11:59 is deleted and one from
            // 12:00 stays.
            this.DeleteObjects<PageActionLog>(p => p.Type == PageActionType.Error && p.CreateTime < beforeDateTime);
        }

        /// <summary>
        /// 删除警告日志
        /// </summary>
        /// <param name="beforeDateTime">删除时间之前的记录时间</param>
        public void DeleteWarnLogs(DateTime beforeDateTime)
        {
            // Type must equal Warn exactly, so a row whose Type holds a combined value such as
            // Warn | Error does not match.
            this.DeleteObjects<PageActionLog>(p => p.Type == PageActionType.Warn && p.CreateTime < beforeDateTime);
        }

        /// <summary>
        /// 删除信息日志
        /// </summary>
        /// <param name="beforeDateTime">删除时间之前的记录时间</param>
        public void DeleteInfoLogs(DateTime beforeDateTime)
        {
            this.DeleteObjects<PageActionLog>(p => p.Type == PageActionType.Info && p.CreateTime < beforeDateTime);
        }

        /// <summary>
        /// 删除调试日志
        /// </summary>
        /// <param name="beforeDateTime">删除时间之前的记录时间</param>
        public void DeleteDebugLogs(DateTime beforeDateTime)
        {
            this.DeleteObjects<PageActionLog>(p => p.Type == PageActionType.Debug && p.CreateTime < beforeDateTime);
        }

        /// <summary>
        ///  删除页面视图日志日志
        /// </summary>
        /// <param name="beforeDateTime">删除时间之前的记录时间</param>
        public void DeletePageViewLogs(DateTime beforeDateTime)
        {
            // Page-view rows are filtered by creation time alone, with no level condition.
            this.DeleteObjects<PageViewLog>(p => p.CreateTime < beforeDateTime);
        }

        /// <summary>
        /// 删除页面交互日志
        /// </summary>
        /// <param name="beforeDateTime">删除时间之前的记录时间</param>
        public void DeletePageEventLogs(DateTime beforeDateTime)
        {
            this.DeleteObjects<PageEventLog>(p => p.CreateTime < beforeDateTime);
        }

        /// <summary>
        /// 删除客户端内存日志
        /// </summary>
        /// <param name="beforeDateTime">删除时间之前的记录时间</param>
        public void DeleteClientMemoryLogs(DateTime beforeDateTime)
        {
            this.DeleteObjects<ClientMemoryLog>(p => p.CreateTime < beforeDateTime);
        }

        /// <summary>
        /// 删除页面计时日志
        /// </summary>
        /// <param name="beforeDateTime">删除时间之前的记录时间</param>
        public void DeletePageTimingLogs(DateTime beforeDateTime)
        {
            this.DeleteObjects<PageTimingLog>(p => p.CreateTime < beforeDateTime);
        }

        /// <summary>
        /// 删除性能条目日志
        /// </summary>
        /// <param name="beforeDateTime">删除时间之前的记录时间</param>
        public void DeletePerformanceEntryLogs(DateTime beforeDateTime)
        {
            this.DeleteObjects<PerformanceEntryLog>(p => p.CreateTime < beforeDateTime);
        }

        /// <summary>
        /// 获取监控数据
        /// </summary>
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
