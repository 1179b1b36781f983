using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// Request headers and client details collected for one call.
    /// </summary>
    public class RequestClientInfo : IRequestClientInfo
    {
        public string URL { get; set; }
        public string Method { get; set; }

        public string[] Accept { get; set; }

        /// <summary>
        /// 接受的编码
        /// </summary>
        public string[] AcceptEncoding { get; set; }

        /// <summary>
        /// 这包含客户端尝试请求最初由 Content-Language 标头. 指示的特定语言版本的信息
        /// </summary>
        public string[] AcceptLanguage { get; set; }

        /// <summary>
        /// 用于跟踪此请求的 id。 通过日志, 其他系统跟踪的响应。
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// 将发送回此请求的网络响应的类型。
        /// </summary>
        public string? Connection { get; set; }

        /// <summary>
        /// The Content-Length 标头可以添加一个请求，以指示请求数据的长度。
        /// </summary>
        public long ContentLength { get; set; }

        /// <summary>
        /// 文档的 MIME 类型。在请求中使用, 针对 /POST 和 PUT请求, 表示正文的媒体类型格式。
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 客机的地址
        /// </summary>
        public string RemoteHostIp { get; set; }

        /// <summary>
        /// 客户机的名称
        /// </summary>
        public string RemoteHostName { get; set; }

        /// <summary>
        /// 启动跨域请求的来源
        /// </summary>
        public string Origin { get; set; }

        /// <summary>
        /// 这允许客户端指定 URI。 服务器端可以用多种方式. 使用此值, 例如, 作为针对日志病历报告或优化缓存策略。
        /// </summary>
        public string Referer { get; set; }

        /// <summary>
        /// 用户代理字符串
        /// </summary>
        public string UserAgent { get; set; }

        /// <summary>
        /// 请求不跟踪请求头
        /// </summary>
        public int DNT { get; set; }

        /// <summary>
        /// 客户端发送的 HTTP cookie 的名称和值
        /// </summary>
        public string Cookies { get; set; }

        /// <summary>
        /// 用于此连接的会话 ID。
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// 包含客户端为标识自己而提供的日期的凭证。
        /// </summary>
        public string Authorization { get; set; }

        /// <summary>
        /// Kept apart from RemoteHostIp; RequestTerminal.FromIp reads this one.
        /// </summary>
        public string ClientIp { get; set; }

        public string BrowserType { get; set; }

        public string BrowserMajorVersion { get; set; }

        public string BrowserVersion { get; set; }

        public string BrowserPlatform { get; set; }

        public bool IsMobile { get; set; }

        public string BrowserId { get; set; }
    }
}
