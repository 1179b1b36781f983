using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.ClientLogger.Core
{
    /// <summary>
    /// 客户端日志删除服务
    /// </summary>
    public interface IClientLogDeleteService : IService
    {
        /// <summary>
        /// 清理指定时间之前的Error日志
        /// </summary>
        /// <param name="beforeDateTime">指定时间</param>
        void DeleteErrorLogs(DateTime beforeDateTime);

        /// <summary>
        /// 清理指定时间之前的Warn日志
        /// </summary>
        /// <param name="beforeDateTime">指定时间</param>
        void DeleteWarnLogs(DateTime beforeDateTime);

        /// <summary>
        /// 清理指定时间之前的Info日志
        /// </summary>
        /// <param name="beforeDateTime">指定时间</param>
        void DeleteInfoLogs(DateTime beforeDateTime);

        /// <summary>
        /// 清理指定时间之前的Debug日志
        /// </summary>
        /// <param name="beforeDateTime">指定时间</param>
        void DeleteDebugLogs(DateTime beforeDateTime);

        /// <summary>
        /// 清理指定时间之前的PageView日志
        /// </summary>
        /// <param name="beforeDateTime">指定时间</param>
        void DeletePageViewLogs(DateTime beforeDateTime);

        /// <summary>
        /// 清理指定时间之前的PageEvent日志
        /// </summary>
        /// <param name="beforeDateTime">指定时间</param>
        void DeletePageEventLogs(DateTime beforeDateTime);

        /// <summary>
        /// 清理指定时间之前的ClientMemroy日志
        /// </summary>
        /// <param name="beforeDateTime">指定时间</param>
        void DeleteClientMemoryLogs(DateTime beforeDateTime);

        /// <summary>
        /// 清理指定时间之前的PageTiming日志
        /// </summary>
        /// <param name="beforeDateTime">指定时间</param>
        void DeletePageTimingLogs(DateTime beforeDateTime);

        /// <summary>
        /// 清理指定时间之前的PerformanceEntry日志
        /// </summary>
        /// <param name="beforeDateTime">指定时间</param>
        void DeletePerformanceEntryLogs(DateTime beforeDateTime);
    }
}
