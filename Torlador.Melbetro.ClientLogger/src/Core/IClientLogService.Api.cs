using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.ClientLogger.Core
{
    /// <summary>
    /// 客户端日志服务（WebApi）
    /// </summary>
    public partial interface IClientLogService : IService
    {
        #region Debug

        /// <summary>
        /// 客户端日志保存（调试）
        /// </summary>
        ///<param name="title">标题</param>
        ///<param name="url">URL</param>
        ///<param name="referrer">Referrer</param>
        ///<param name="platform">平台名</param>
        ///<param name="availHeight">可用高度</param>
        ///<param name="availWidth">可用宽度</param>
        ///<param name="vendor">供应商</param>
        ///<param name="logTime">日志生成的时间戳。</param>
        ///<param name="user">用户标识。</param>
        /// <param name="info">请求端信息</param>
        /// <param name="logData">日志数据</param>
        void Debug(string title, string url, string referrer, string platform, int availHeight, int availWidth,
            string vendor, long logTime, string user, IRequestClientInfo info, RequestJson logData);

        #endregion

        #region Info

        /// <summary>
        /// 客户端日志保存（信息）
        /// </summary>
        ///<param name="title">标题</param>
        ///<param name="url">URL</param>
        ///<param name="referrer">Referrer</param>
        ///<param name="platform">平台名</param>
        ///<param name="availHeight">可用高度</param>
        ///<param name="availWidth">可用宽度</param>
        ///<param name="vendor">供应商</param>
        ///<param name="logTime">日志生成的时间戳。</param>
        ///<param name="user">用户标识。</param>
        /// <param name="info">请求端信息</param>
        /// <param name="logData">日志数据</param>
        void Info(string title, string url, string referrer, string platform, int availHeight, int availWidth,
            string vendor, long logTime, string user, IRequestClientInfo info, RequestJson logData);

        #endregion

        #region Warn

        /// <summary>
        /// 客户端日志保存（警告）
        /// </summary>
        ///<param name="title">标题</param>
        ///<param name="url">URL</param>
        ///<param name="referrer">Referrer</param>
        ///<param name="platform">平台名</param>
        ///<param name="availHeight">可用高度</param>
        ///<param name="availWidth">可用宽度</param>
        ///<param name="vendor">供应商</param>
        ///<param name="logTime">日志生成的时间戳。</param>
        ///<param name="user">用户标识。</param>
        /// <param name="info">请求端信息</param>
        /// <param name="logData">日志数据</param>
        void Warn(string title, string url, string referrer, string platform, int availHeight, int availWidth,
            string vendor, long logTime, string user, IRequestClientInfo info, RequestJson logData);

        #endregion

        #region Error

        /// <summary>
        /// 客户端日志保存（错误）
        /// </summary>
        ///<param name="title">标题</param>
        ///<param name="url">URL</param>
        ///<param name="referrer">Referrer</param>
        ///<param name="platform">平台名</param>
        ///<param name="availHeight">可用高度</param>
        ///<param name="availWidth">可用宽度</param>
        ///<param name="vendor">供应商</param>
        ///<param name="logTime">日志生成的时间戳。</param>
        ///<param name="user">用户标识。</param>
        /// <param name="info">请求端信息</param>
        /// <param name="logData">日志数据</param>
        void Error(string title, string url, string referrer, string platform, int availHeight, int availWidth,
            string vendor, long logTime, string user, IRequestClientInfo info, RequestJson logData);

        #endregion

        #region PageView

        /// <summary>
        /// 客户端日志保存（页面打开）
        /// </summary>
        ///<param name="title">标题</param>
        ///<param name="url">URL</param>
        ///<param name="referrer">Referrer</param>
        ///<param name="platform">平台名</param>
        ///<param name="availHeight">可用高度</param>
        ///<param name="availWidth">可用宽度</param>
        ///<param name="vendor">供应商</param>
        ///<param name="logTime">日志生成的时间戳。</param>
        ///<param name="user">用户标识。</param>
        /// <param name="info">请求端信息</param>
        /// <param name="logData">日志数据</param>
        void PageView(string title, string url, string referrer, string platform, int availHeight, int availWidth,
            string vendor, long logTime, string user, IRequestClientInfo info, RequestJson logData);

        #endregion

        #region PageEvent

        /// <summary>
        /// 客户端日志保存（埋点）
        /// </summary>
        ///<param name="title">标题</param>
        ///<param name="url">URL</param>
        ///<param name="referrer">Referrer</param>
        ///<param name="platform">平台名</param>
        ///<param name="availHeight">可用高度</param>
        ///<param name="availWidth">可用宽度</param>
        ///<param name="vendor">供应商</param>
        ///<param name="logTime">日志生成的时间戳。</param>
        ///<param name="user">用户标识。</param>
        /// <param name="info">请求端信息</param>
        /// <param name="logData">日志数据</param>
        void PageEvent(string title, string url, string referrer, string platform, int availHeight, int availWidth,
            string vendor, long logTime, string user, IRequestClientInfo info, RequestJson logData);

        #endregion

        #region PageTiming

        /// <summary>
        /// 客户端日志保存（页面计时）
        /// </summary>
        ///<param name="title">标题</param>
        ///<param name="url">URL</param>
        ///<param name="referrer">Referrer</param>
        ///<param name="platform">平台名</param>
        ///<param name="availHeight">可用高度</param>
        ///<param name="availWidth">可用宽度</param>
        ///<param name="vendor">供应商</param>
        ///<param name="logTime">日志生成的时间戳。</param>
        ///<param name="user">用户标识。</param>
        /// <param name="info">请求端信息</param>
        /// <param name="logData">日志数据</param>
        void PageTiming(string title, string url, string referrer, string platform, int availHeight, int availWidth,
            string vendor, long logTime, string user, IRequestClientInfo info, RequestJson logData);

        #endregion

        #region PageMemory

        /// <summary>
        /// 客户端日志保存（页面内存占用）
        /// </summary>
        ///<param name="title">标题</param>
        ///<param name="url">URL</param>
        ///<param name="referrer">Referrer</param>
        ///<param name="platform">平台名</param>
        ///<param name="availHeight">可用高度</param>
        ///<param name="availWidth">可用宽度</param>
        ///<param name="vendor">供应商</param>
        ///<param name="logTime">日志生成的时间戳。</param>
        ///<param name="user">用户标识。</param>
        /// <param name="info">请求端信息</param>
        /// <param name="logData">日志数据</param>
        void PageMemory(string title, string url, string referrer, string platform, int availHeight, int availWidth,
            string vendor, long logTime, string user, IRequestClientInfo info, RequestJson logData);

        #endregion

        #region PageEntry

        /// <summary>
        /// 客户端日志保存（页面性能）
        /// </summary>
        ///<param name="title">标题</param>
        ///<param name="url">URL</param>
        ///<param name="referrer">Referrer</param>
        ///<param name="platform">平台名</param>
        ///<param name="availHeight">可用高度</param>
        ///<param name="availWidth">可用宽度</param>
        ///<param name="vendor">供应商</param>
        ///<param name="logTime">日志生成的时间戳。</param>
        ///<param name="user">用户标识。</param>
        /// <param name="info">请求端信息</param>
        /// <param name="logData">日志数据</param>
        void PageEntry(string title, string url, string referrer, string platform, int availHeight, int availWidth,
            string vendor, long logTime, string user, IRequestClientInfo info, RequestJson logData);

        #endregion
    }
}
