/*
 * Provider contract that creates sessions within a named group, on top of the generic ISession
 * cache provider.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Provider;

namespace Torlador.Melbetro.WebApi.Session
{
    /// <summary>
    /// 会话缓存Provider
    /// </summary>
    public interface ISessionCacheProvider : ICacheProvider<ISession>, IService
    {
        /// <summary>
        /// The lifetime defaults to 30 minutes; the overload below takes a TimeSpan for other
        /// lengths.
        /// </summary>
        ISession Add(string group, string sessionKey, string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, int minutes = 30);


        ISession Add(string group, string sessionKey, string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, TimeSpan timeSpan);
    }

}
