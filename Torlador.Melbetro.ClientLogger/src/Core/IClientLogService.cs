using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.ClientLogger.Core
{
    /// <summary>
    /// 客户端日志服务（WebApi）
    /// </summary>
    public partial interface IClientLogService : IService
    {
        /// <summary>
        /// 日志等级
        /// </summary>
        ClientLogType LogLevel { get; set; }

        /// <summary>
        /// Page日志等级
        /// </summary>
        PageActionType PageLogLevel { get; set; }

        /// <summary>
        /// 开始抓屏
        /// </summary>
        /// <param name="key">页面唯一标识，为空为每窗口。</param>
        void BeginCapture(string key = null);

        /// <summary>
        /// 取消抓屏
        /// </summary>
        /// <param name="key">页面唯一标识，为空为每窗口。</param>
        void CancelCapture(string key = null);

        /// <summary>
        /// 提交抓屏
        /// </summary>
        /// <param name="sleep">抓屏前等待时长。</param>
        /// <param name="key">页面唯一标识，为空为每窗口。</param>
        void CommitCapture(int sleep = 0, string key = null);
    }
}
