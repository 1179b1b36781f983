/*
 * Keeps sessions as Session.Session objects in the memory cache base class and exposes them
 * through ISessionCacheProvider. Each Add overload builds one session, copies the caller's group,
 * user and source details onto it, and stores it with Put. Unlike the database provider, no object
 * state is set and Get is not overridden, so reads return what the base cache holds without any
 * sliding extension. The explicit interface members forward to the public overloads and to the
 * inherited reads.
 */
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Session;
using System;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Provider
{
    /// <summary>
    /// 会话缓存服务(内存存储)
    /// 服务层级:4
    /// </summary>
    public class SessionInMemoryCacheProvider
        : MemoryCacheProvider<Session.Session>, ISessionCacheProvider
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SessionInMemoryCacheProvider()
            : base(ExtendAbility.None)
        {
        }

        /// <summary>
        /// 添加会话（覆盖式）。
        /// 设置会话值, 会话值属性为null值时, 会话值会变为null。
        /// </summary>
        /// <param name="group">缓存组</param>
        /// <param name="sessionKey">会话键</param>
        /// <param name="userKey">用户编号</param>
        /// <param name="data">会话数据</param>
        /// <param name="clientIp">来源ip</param>
        /// <param name="host">来源主机</param>
        /// <param name="referer">来源连接</param>
        /// <param name="userAgent">来访浏览器UA</param>
        /// <param name="minutes">会话过期分钟数</param>
        /// <returns>会话对象</returns>
        public Session.Session Add(string group, string sessionKey, string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, int minutes = 30)
        {
            // The minutes overload hands the lifetime to the Session constructor directly, 30
            // minutes by default. Group is passed both to the constructor and again in the
            // initializer.
            Session.Session cachingModel = new Session.Session(group, sessionKey,data, minutes)
            {
                Group = group,
                UserKey = userKey,
                ClientIp = clientIp,
                FromHost = host,
                FromReferer = referer,
                FromUserAgent = userAgent,
            };
            this.Put(new Session.Session[]{cachingModel});
            return cachingModel;
        }

        /// <summary>
        /// 添加会话（覆盖式）。
        /// 设置会话值, 会话值属性为null值时, 会话值会变为null。
        /// </summary>
        /// <param name="group">缓存组</param>
        /// <param name="key">键</param>
        /// <param name="userKey">用户编号</param>
        /// <param name="data">会话数据</param>
        /// <param name="clientIp">来源ip</param>
        /// <param name="host">来源主机</param>
        /// <param name="referer">来源连接</param>
        /// <param name="userAgent">来访浏览器UA</param>
        /// <param name="timeSpan">过期时间</param>
        /// <returns>会话对象</returns>
        public Session.Session Add(string group, string key, string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, TimeSpan timeSpan)
        {
            // Only this overload sets ObjectKey, taking it from data.Key rather than from the key
            // argument, so data must not be null here.
            Session.Session cacheModel = new Session.Session(group, key, data,timeSpan)
            {
                ObjectKey = data.Key,
                Group = group,
                UserKey = userKey,
                ClientIp = clientIp,
                FromHost = host,
                FromReferer = referer,
                FromUserAgent = userAgent,
            };
            // The same instance passed to Put is returned to the caller.
            this.Put(new Session.Session[] { cacheModel });
            return cacheModel;
        }

        #region 接口实现

        ISession? ISessionCacheProvider.Add(string group, string key, string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, int minutes)
        {
            // The explicit implementations return the concrete Session typed as ISession, so
            // callers of the interface reach the same two overloads.
            return this.Add(group, key, userKey, data, clientIp, host, referer, userAgent, minutes);
        }

        ISession? ISessionCacheProvider.Add(string group, string key, string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, TimeSpan timeSpan)
        {
            return this.Add(group, key, userKey, data, clientIp, host, referer, userAgent, timeSpan);
        }

        ISession? ICacheProvider<ISession>.Get(string group, string key)
        {
            // Interface reads forward to the inherited Get, GetList, GetByFIFO and GetByLIFO
            // without any extra handling.
            return this.Get(group, key);
        }

        ISession?[]? ICacheProvider<ISession>.GetList(string group)
        {
            //从缓存中获取会话
            ISession?[]? mcs = this.GetList(group);

            return mcs;
        }

        ISession? ICacheProvider<ISession>.GetByFIFO(string channel)
        {
            //从缓存中获取会话
            ISession? m = this.GetByFIFO(channel);

            return m;
        }

        ISession? ICacheProvider<ISession>.GetByLIFO(string channel)
        {
            //从缓存中获取会话
            ISession? m = this.GetByLIFO(channel);

            return m;
        }
        #endregion
    }
}
