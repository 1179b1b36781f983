/*
 * Keeps user sessions in a named cache channel ("FOR_APP" by default) on top of BaseCacheService,
 * registered as a singleton. Each new session is keyed by a fresh lowercased GUID token and is
 * created by the channel's provider, and each creation is logged with its expiry time.
 * GetSessionData and ExistSession treat an entry whose ExpireAt has passed as gone and evict it on
 * the spot. ResetSession reissues a live session under a new key and only then drops the old one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Provider;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.WebApi.Cache;

/// <summary>
/// 会话缓存服务类
/// </summary>
public class SessionCacheService : BaseCacheService<ISession>, ISessionCacheService
{
    /// <summary>
    /// 服务的生命周期类型（瞬态、单例、作用域）
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

    public static ISessionCacheProvider DefaultProvider { get; private set; } = new SessionInMemoryCacheProvider();

    /// <summary>
    /// 构造函数
    /// </summary>
    public SessionCacheService(string cacheChannel = "FOR_APP") : base(cacheChannel)
    {
    }

    /// <summary>
    /// 添加Session
    /// </summary>
    /// <param name="userKey">用户Key</param>
    /// <param name="data">待记录的数据</param>
    /// <param name="clientIp">客户端IP</param>
    /// <param name="host">主机头</param>
    /// <param name="referer">请求来源头</param>
    /// <param name="userAgent">浏览器UA</param>
    /// <param name="timeSpan">时间间隔</param>
    /// <returns>这个Session的管理器</returns>
    public ISession AddSession(string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, TimeSpan timeSpan)
    {
        var key = CreateToken();
        // The channel's provider must be an ISessionCacheProvider: the "as" cast yields null
        // otherwise, and calling Add on it throws a NullReferenceException.
        var session = (GetCacheChannel().CacheProvider as ISessionCacheProvider)!.Add(CacheChannelName, key, userKey, data, clientIp, host, referer, userAgent, timeSpan);

        // The logged expiry comes from the session the provider built, so it shows how the
        // provider applied the TimeSpan rather than a value computed here.
        ServicesContainer.GetService<ILogService>()
                         .Info(MetaCodes.Info_AddSeesion, new[] { $"来自{clientIp}会话({key})已建立,有效时间至：{session.ExpireAt:yyyy-MM-dd HH:mm:ss}。" }, DateTime.Now.ToShortTimeStamp(), LogSource.System);

        return session;
    }

    /// <summary>
    /// 添加Session
    /// </summary>
    /// <param name="userKey">用户Key</param>
    /// <param name="data">待记录的数据</param>
    /// <param name="clientIp">客户端IP</param>
    /// <param name="host">主机头</param>
    /// <param name="referer">请求来源头</param>
    /// <param name="userAgent">浏览器UA</param>
    /// <param name="minutes">分钟数</param>
    /// <returns>这个Session的管理器</returns>
    public ISession AddSession(string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, int minutes)
    {
        var key     = CreateToken();
        // Same flow as the TimeSpan overload, except the lifetime is handed to the provider as a
        // minute count.
        var session = (GetCacheChannel().CacheProvider as ISessionCacheProvider)!.Add(CacheChannelName, key, userKey, data, clientIp, host, referer, userAgent, minutes);

        ServicesContainer.GetService<ILogService>()
                         .Info(MetaCodes.Info_AddSeesion, new[] { $"来自{clientIp}会话({key})已建立,有效时间至：{session.ExpireAt:yyyy-MM-dd HH:mm:ss}。" }, DateTime.Now.ToShortTimeStamp(), LogSource.System);

        return session;
    }

    /// <summary>
    /// 依据key获取已经存在的Session
    /// </summary>
    /// <param name="key">Session的key</param>
    /// <returns>这个Session的管理器</returns>
    public ISession GetSession(string key) => Get(key);

    /// <summary>
    /// 依据key删除Session
    /// </summary>
    /// <param name="key">Session的key</param>
    public void RemoveSession(string key) => Remove(key);

    /// <summary>
    /// 删除已过期的Session
    /// </summary>
    public void RemoveExpiredSession() => RemoveExpired(DateTime.Now);

    /// <summary>
    /// 删除所有的Session
    /// </summary>
    public void RemoveAllSession() => Clear();

    /// <summary>
    /// 获取当前所有的Session
    /// </summary>
    /// <returns>Session管理器集合</returns>
    public ISession[] GetAllSession()
    {
        var list = new List<ISession>();
        // Null entries from GetList are skipped, so the array holds only real sessions. An empty
        // cache gives an empty array, not null.
        foreach (var sm in GetList())
        {
            if (sm != null)
                list.Add(sm);
        }

        return list.ToArray();
    }


    /// <summary>
    /// 获取Session中存储的数据
    /// </summary>
    /// <typeparam name="T">待获取的数据类型</typeparam>
    /// <param name="key">Session的key</param>
    public T? GetSessionData<T>(string key) where T : class, ISessionData, new()
    {
        var log  = ServicesContainer.GetService<ILogService>();
        // Stays null unless a live session holds data of type T. Each failure path logs an error
        // and returns null instead of throwing.
        T?  data = default!;
        var s    = GetSession(key);
        if (s != null)
        {
            // Expiry is checked against local time here too, so a stale entry still in the cache
            // is rejected and evicted even if RemoveExpiredSession has not run.
            if (s.ExpireAt > DateTime.Now)
            {
                data = s.GetData<T>();
                if (data == null)
                    log.Error(MetaCodes.GetSessionFailed, new[] { $"Session({key})中不包含类型为{typeof(T).FullName}的数据。" }, DateTime.Now.ToLongTimeStamp(), LogSource.System);
            }
            else
            {
                log.Error(MetaCodes.GetSessionFailed, new[] { $"Session({key})已过期（{s.ExpireAt}）。" }, DateTime.Now.ToLongTimeStamp(), LogSource.System);
                Remove(key);
            }
        }
        else
        {
            log.Error(MetaCodes.GetSessionFailed, new[] { $"Session({key})不存在。" }, DateTime.Now.ToLongTimeStamp(), LogSource.System);
        }

        return data;
    }


    /// <summary>
    /// 重置Session，不清空既有字段。
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    /// <param name="key">旧记录的键</param>
    /// <param name="host">host</param>
    /// <param name="referer">referer</param>
    /// <param name="userAgent">userAgent</param>
    /// <param name="minutes">分钟数</param>
    /// <returns>新记录的键</returns>
    public string ResetSession<T>(string key, string host, string referer, string userAgent, int minutes = 30) where T : ISessionData, new()
    {
        // An unknown or expired key yields an empty string rather than a key, so callers must
        // treat "" as failure.
        var s = Get(key);
        if (s == null || s.ExpireAt <= DateTime.Now)
            return "";

        // The new session keeps the old user key, client IP and typed data but takes the new host,
        // referer and user agent. With the default 30 minutes it expires half an hour from now.
        var newSession = AddSession(s.UserKey, s.GetData<T>(), s.ClientIp, host, referer, userAgent, minutes);

        // The old key is removed on a background task after the new session exists, so the caller
        // gets the new key without waiting. For a short while both keys can resolve.
        new Task(() => { Remove(key); }).Start();

        return newSession.ObjectKey;
    }


    /// <summary>
    /// 检查key对应的键是否存在
    /// </summary>
    /// <param name="key">待检查的键</param>
    public bool ExistSession(string key)
    {
        var exists = false;
        var s = Get(key);
        if (s != null)
        {
            // A key counts as existing only while its ExpireAt is in the future. An expired entry
            // is removed here, so later lookups find nothing.
            if (s.ExpireAt > DateTime.Now)
            {
                exists = true;
            }
            else
            {
                Remove(key);
            }
        }

        return exists;
    }

    /// <summary>
    /// 生成随机令牌
    /// </summary>
    /// <returns>返回该随机令牌</returns>
    private string CreateToken()
    {
        // The default GUID format is 36 characters including hyphens, so every token has the same
        // length and a new one is drawn on each call.
        var key = Guid.NewGuid().ToString().ToLower().Trim();

        return key;
    }

    /// <summary>
    /// 监控信息
    /// </summary>
    public override IMonitorInfo GetMonitorInfo()
    {
        // Callers get null, so this service reports no monitor data.
        return null;
    }
}
