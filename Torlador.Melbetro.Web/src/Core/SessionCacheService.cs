/*
 * Stores and looks up Session objects through an ICacheProvider. By default this is an
 * HttpRuntimeCacheProvider for Session with the group name TORLADOR_SESSION. Add builds a Session
 * in the provider's group with the caller's key, lifetime and request details, puts it in the
 * cache and returns it. Get and Remove normalize the key the same way, so " ABC " and "abc"
 * address the same entry, and a null key throws before the provider is reached. LifeScope returns
 * ServiceProxcy.Sington.
 */
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Net;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.SessionState;

namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// 会话缓存系统
    /// </summary>
    public class SessionCacheService : BaseService, ISessionCacheService
    {
        private ICacheProvider _cacheProvider;

        /// <summary>
        /// Exposes only the runtime type of the provider, not the instance.
        /// </summary>
        public Type CacheProvider
        {
            get
            {
                return this._cacheProvider.GetType();
            }
        }
        public override ServiceProxcy LifeScope
        {
            get
            {
                return ServiceProxcy.Sington;
            }
        }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public SessionCacheService()
            : this(new HttpRuntimeCacheProvider<Session>("TORLADOR_SESSION"))
        {

        }

        /// <summary>
        /// 会话缓存系统，
        /// </summary>
        public SessionCacheService(ICacheProvider cacheService)
            : base(false)
        {
            this._cacheProvider = cacheService;
        }

        public ISession Add(string key, string userId, object data, string clientIP, string host, string referer, string userAgent, TimeSpan timeSpan)
        {
            // The key is lower-cased and trimmed, as Get and Remove do when they look it up.
            var sess = new Session(this._cacheProvider.Group, key.ToLower().Trim(), data, timeSpan)
            {
                UserId = userId,
                // 附加的 http 头信息
                ClientIP = clientIP,
                FromHost = host,
                FromReferer = referer,
                FromUserAgent = userAgent,

            };
            this._cacheProvider.Put(sess);
            return sess;
        }
        /// <summary>
        /// Same as the TimeSpan overload, with minutes turned into a TimeSpan; the default of 30
        /// gives a 30-minute lifetime.
        /// </summary>
        public ISession Add(string key, string userId, object data, string clientIP, string host, string referer, string userAgent, int minutes = 30)
        {
            var sess = new Session(this._cacheProvider.Group, key.ToLower().Trim(), data, new TimeSpan(0, minutes, 0))
            {
                UserId= userId,
                // 附加的 http 头信息
                ClientIP = clientIP,
                FromHost = host,
                FromReferer = referer,
                FromUserAgent = userAgent,
            };
            this._cacheProvider.Put(sess);
            return sess;
        }

        public ISession Get(string key)
        {
            // A null result from the provider passes through the cast as null; a cached object
            // that is not a Session throws InvalidCastException.
            return (Session)this._cacheProvider.Get(key.ToLower().Trim());
        }

        public void Remove(string key)
        {
            this._cacheProvider.Remove(key.ToLower().Trim());
        }

        public void RemoveAll()
        {
            this._cacheProvider.Clear();
        }

        public ISession[] GetList()
        {
            List<Session> items = new List<Session>();
            foreach (var entry in this._cacheProvider.GetList())
            {
                // Entries that are not ISession are skipped; the ones kept are cast to Session.
                if (entry is ISession)
                {
                    items.Add((Session)entry);
                }
            }
            return items.ToArray();
        }
    }
}
