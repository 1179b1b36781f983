using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi.Core;
using System;
using System.Text;

namespace Torlador.Melbetro.ClientLogger.Core
{
    /// <summary>
    /// Each member other than None and All is a distinct bit, so values can be combined with
    /// bitwise OR and tested with a mask. Keep new members on unused powers of two.
    /// </summary>
    public enum ClientLogType
    {
        /// <summary>
        /// Zero means no category; a mask test against None is never true.
        /// </summary>
        [Text("未知")]
        None = 0,

        /// <summary>
        /// The Text attributes carry the display names, so renaming a member does not change what
        /// is shown.
        /// </summary>
        [Text("埋点")]
        PageAction = 1,

        [Text("计时")]
        PageTiming = 1 << 1,

        [Text("内存")]
        ClientMemory = 1 << 2,

        [Text("页面")]
        PageView = 1 << 3,

        [Text("事件")]
        PageEvent = 1 << 4,

        [Text("性能")]
        PerformanceEntry = 1 << 5,

        /// <summary>
        /// All is the OR of the six single bits, 1 + 2 + 4 + 8 + 16 + 32 = 63. A new category must
        /// be added here too, or it is left out of All.
        /// </summary>
        [Text("全部")]
        All = PageAction | ClientMemory | PerformanceEntry | PageView | PageEvent | PageTiming,

        // the names the admin controllers use for no category, and the older name of the page actions
        NotSet = None,
        NULL = None,
        PageLog = PageAction
    }

    /// <summary>
    /// 接口对象
    /// </summary>
    public interface IClientLogData
    {
        /// <summary>
        /// 日志类型
        /// </summary>
        ClientLogType LogType { get; set; }

        /// <summary>
        /// 日志生成的时间戳。
        /// </summary>
        DateTime LogTime { get; set; }

        /// <summary>
        /// UnionCode
        /// </summary>
        string FromUnionAppId { get; set; }

        /// <summary>
        /// 客户端IP地址。对应请求header的WL-Client-IP。如果没有WL-Client-IP，取Clientip。
        /// </summary>
        string ClientIp { get; set; }

        /// <summary>
        /// 请求端的主机地址。对应请求header的RemoteHost。
        /// </summary>
        string RemoteHost { get; set; }

        /// <summary>
        /// 数据接受格式。对应请求header的Accept。
        /// </summary>
        string Accept { get; set; }

        /// <summary>
        /// 数据接收编码。对应请求header的Accept-Encoding。
        /// </summary>
        string AcceptEncoding { get; set; }

        /// <summary>
        /// 浏览器标识。对应请求header的Clienttag。
        /// </summary>
        string BrowserId { get; set; }

        /// <summary>
        /// 请求resource大小。对应请求header的Content-Length。
        /// </summary>
        long ContentLength { get; set; }

        /// <summary>
        /// 数据发送格式。对应请求header的Content-Type。
        /// </summary>
        string ContentType { get; set; }

        /// <summary>
        /// 请求端传送的cookie。对应请求header的Cookie。
        /// </summary>
        string Cookies { get; set; }

        /// <summary>
        /// 用户跟踪设置。对应请求header的DNT。
        /// </summary>
        int DNT { get; set; }

        /// <summary>
        /// 标注请求类型。对应请求header的RequestType。
        /// </summary>
        string Method { get; set; }

        /// <summary>
        /// 资源跨域请求来源。对应请求header的Origin。
        /// </summary>
        string Origin { get; set; }

        /// <summary>
        /// 跳转来源。对应请求header的Referrer。
        /// </summary>
        string Referrer { get; set; }

        /// <summary>
        /// session标志。对应请求header的Sessionid。
        /// </summary>
        string SessionId { get; set; }

        /// <summary>
        /// 请求的URL。对应请求header的URL。
        /// </summary>
        string URL { get; set; }

        /// <summary>
        /// 当前用户。对应请求header的User。
        /// </summary>
        string User { get; set; }

        /// <summary>
        /// 网站客户端版本。对应请求header的UserAgent。
        /// </summary>
        string UserAgent { get; set; }

        /// <summary>
        /// 服务器IP地址
        /// </summary>
        string HostIp { get; set; }
    }
}
