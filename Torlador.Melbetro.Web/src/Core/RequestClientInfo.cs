/*
 * Holds details about one client request as plain settable properties. These are raw request
 * values (URL, method, header lists, host, origin, referrer, user agent, cookies, session id) plus
 * browser details such as type, version, platform and whether the client is mobile; nothing here
 * fills them in or checks them.
 */
using System;

namespace Torlador.Melbetro.Web.Core
{
    public class RequestClientInfo
    {
        public string URL { get; set; }
        // ws
        public String Method { get; set; }
        /// <summary>
        /// The Accept, Accept-Encoding and Accept-Language values are kept as arrays of entries,
        /// unlike the single-string header fields.
        /// </summary>
        public String[] Accept { get; set; }
        public String[] AcceptEncoding { get; set; }
        public String[] AcceptLanguage { get; set; }
        public String Connection { get; set; }
        /// <summary>
        /// An int that reads 0 when never set, so an unset length and an empty body look the same.
        /// </summary>
        public int ContentLength { get; set; }
        public String ContentType { get; set; }

        public String HostIP { get; set; }
        public String HostName { get; set; }
        public String Origin { get; set; }
        public String Refer { get; set; }
        public String UserAgent { get; set; }


        // w3 standard
        public int DNT { get; set; }

        /// <summary>
        /// Kept as one raw string rather than split into name and value pairs.
        /// </summary>
        public String Cookies { get; set; }
        public String SessionId { get; set; }
        /// <summary>
        /// 客户端 IP 地址
        /// </summary>
        public string ClientIp { get; set; }

        /// <summary>
        /// 浏览器类型
        /// </summary>
        public string BrowserType { get; set; }

        /// <summary>
        /// 浏览器大版本
        /// </summary>
        public string BrowserMajorVersion { get; set; }

        /// <summary>
        /// 浏览器版本
        /// </summary>
        public string BrowserVersion { get; set; }

        /// <summary>
        /// 浏览器平台
        /// </summary>
        public string BrowserPlatform { get; set; }

        /// <summary>
        /// 是否手机
        /// </summary>
        public bool IsMobile { get; set; }

        public string BrowserId { get; set; }
    }
}
