/*
 * Session stored through the DB-memory cache base class, with client details mapped to columns by
 * the property attributes. Expiry fields, host and payload live on DBMemoryCacheObject. The
 * constructors fill them and hand the payload to the base SetData typed as ISessionData. The
 * explicit ISession methods forward to the base with no type check. SessionKey and Text are
 * computed from ObjectKey, so they cannot diverge from it.
 */
using Torlador.Melbetro.ORM.Cache;
using Torlador.Melbetro.ORM.ClassModel;
using System;
using System.Runtime.Serialization;

namespace Torlador.Melbetro.WebApi.Session
{
    /// <summary>
    ///非持久层会话数据
    /// </summary>
    [Serializable]
    [UsingObjectCache(30, "Key")]
    [DivisionTableRoute("group", "按组分组")]
    public sealed class SessionInDBMemoryModel : DBMemoryCacheObject, ISession
    {

        /// <summary>
        /// 请求标识
        /// </summary>
        [RedundanceProperty("session_key", "Session ID", 20, 300)]
        public string SessionKey { get => this.ObjectKey; }

        /// <summary>
        /// 会话所关联的用户
        /// </summary>
        [StringType("user_id", "用户标识", 42, 40, "")]
        public string UserKey { get; set; }

        /// <summary>
        /// 客户端IP
        /// </summary>
        [StringType("client_ip", "客户端IP", 44, 256, "")]
        public string ClientIp { get; set; }


        /// <summary>
        /// 客户端访问域名
        /// </summary>
        [StringType("from_host", "访问域名", 46, 256, "")]
        public string FromHost { get; set; }
        /// <summary>
        /// 访问来源
        /// </summary>
        [StringType("from_referer", "Referer", 48, 500, "")]
        public string FromReferer { get; set; }

        /// <summary>
        /// 访问来源
        /// </summary>
        [StringType("from_useragent", "UserAgent", 50, 1000)]
        public string FromUserAgent { get; set; }

        /// <summary>
        /// 浏览器ID
        /// </summary>
        [StringType("browser_id", "浏览器ID", 52, 500)]
        public string BrowserId { get; set; }

        /// <summary>
        /// Cookies ID 或者 app.js 后端生成的 id
        /// </summary>
        [StringType("cookies_id", "CookiesID", 54, 500)]
        public string CookiesId { get; set; }

        /// <summary>
        /// 会话相关元素的描述信息
        /// </summary>
        [RedundanceProperty("Text", "文本", 56, 300)]
        public string Text => $"SESSION({this.ObjectKey})";

        public SessionInDBMemoryModel()
        {
        }
        /// <summary>
        /// 序列化构造
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public SessionInDBMemoryModel(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
        /// <summary>
        /// 会话保持时间默认30分钟
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <param name="data"></param>
        /// <param name="minutes"></param>
        public SessionInDBMemoryModel(string sessionKey, ISessionData data, int minutes = 30)
        {
            // This constructor sets no GUID Key and no Group; ObjectKey is the only identifier it
            // assigns.
            this.ObjectKey = sessionKey;
            this.CreateTime = System.DateTime.Now;
            this.ModifyTime = System.DateTime.Now;
            this.TimeSpan = new TimeSpan(0, minutes, 0);
            // ExpireAt is creation time plus the span, e.g. 30 minutes later with the default.
            this.ExpireAt = System.DateTime.Now.Add(this.TimeSpan);
            this.Host = base.GetInternalIp();
            // The payload is passed with T as the ISessionData interface, not its runtime class.
            base.SetData<ISessionData>(data);
        }
        /// <summary>
        /// Same steps as the minute-based constructor, but takes the span directly, so lifetimes
        /// shorter than a minute or longer than the int minutes allow are possible.
        /// </summary>
        public SessionInDBMemoryModel(string sessionKey, ISessionData data, TimeSpan timeSpan)
        {
            this.ObjectKey = sessionKey;
            this.CreateTime = System.DateTime.Now;
            this.ModifyTime = System.DateTime.Now;
            this.TimeSpan = timeSpan;
            this.ExpireAt = System.DateTime.Now.Add(timeSpan);
            this.Host = base.GetInternalIp();
            base.SetData<ISessionData>(data);
        }

        /// <summary>
        /// Forwards to the base GetData with false, so the explicit interface read never checks the
        /// stored type.
        /// </summary>
        T ISession.GetData<T>()
        {
            return base.GetData<T>(false);
        }

        /// <summary>
        /// Forwards straight to the base SetData with the same type argument.
        /// </summary>
        void ISession.SetData<T>(T data)
        {
            base.SetData<T>(data);
        }


    }
}
