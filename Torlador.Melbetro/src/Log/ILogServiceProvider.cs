using Torlador.Melbetro.Core;
using Torlador.Melbetro.Factory;

namespace Torlador.Melbetro.Log
{
    /// <summary>
    /// 日志服务系统服务
    /// </summary>
    public interface ILogServiceProvider : IFactoryInnerService
    {
        /// <summary>
        /// 写入日志
        /// 由日志服务统一调用此方法。
        /// 如果出现问题则通过异常对服务进行响应处理。
        /// </summary>
        /// <param name="data"></param>
        Task Write(ILogData data);
        /// <summary>
        /// 获取日志对象
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        ILogData GetLog(LogLevel level, string key);
        /// <summary>
        /// 分页获取日志列表
        /// </summary>
        /// <param name="keywords">查询关键词</param>
        /// <param name="level">日志等级</param>
        /// <param name="limit">每页数量</param>
        /// <param name="offset">当前已有数量</param>
        /// <returns></returns>
        ILogData[] ListLogs(string keywords, LogLevel level, int limit, int offset, params string[] tableNameSuffixList);
        /// <summary>
        /// 开始批量写入
        /// </summary>
        /// <param name="flagMsg">标识信息</param>
        void BeginCapture(string flagMsg = "");
        /// <summary>
        /// 取消批量写入
        /// </summary>
        void CancelCapture();
        /// <summary>
        /// 提交批量写入
        /// </summary>
        void CommitCapture();
    }
}
