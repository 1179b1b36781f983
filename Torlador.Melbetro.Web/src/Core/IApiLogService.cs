using System;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// API请求日志服务接口
    /// </summary>
    public interface IApiLogService: IService
    {
        /// <summary>
        /// 记录WebAPI调用日志
        /// </summary>
        /// <param name="appId">应用编号</param>
        /// <param name="user">操作用户</param>
        /// <param name="bizFlag">功能标识</param>
        /// <param name="requestTime">请求时间</param>
        /// <param name="responeTime">响应时间</param>
        /// <param name="reqData">请求数据</param>
        /// <param name="repData">响应数据</param>
        /// <param name="info">客户端请求信息</param>
        void WebApi(string appId, string user, string bizFlag, DateTime requestTime, DateTime responeTime, string reqData, string repData, RequestClientInfo info);

        /// <summary>
        /// 启动数据捕获。该方法调用后，调用 <see cref="IServiceContext.CaptureData"/> 的数据将会被保存到数据请求日志中。
        /// </summary>
        /// <param name="key">键值，默认为 null</param>
        void BeginCapture(string key = null);

        /// <summary>
        /// 取消数据捕获
        /// </summary>
        /// <param name="key">键值，默认为 null</param>
        void CancelCapture(string key = null);

        /// <summary>
        /// 提交数据捕获，该方法调用后，调用 <see cref="IServiceContext.CaptureData"/> 的数据将会被保存到数据请求日志中
        /// </summary>
        /// <param name="sleep">提交后停止工作的延迟时间：毫秒。默认为 0</param>
        /// <param name="key">键值，默认为 null</param>
        void CommitCapture(int sleep = 0, string key = null);
    }
}
