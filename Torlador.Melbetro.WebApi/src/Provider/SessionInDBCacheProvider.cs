/*
 * Stores sessions as SessionInDBMemoryModel records through the database-backed memory cache base
 * class and exposes them through ISessionCacheProvider. Both Add overloads build a model, mark it
 * New and hand it to Put; the minutes overload only turns minutes into a TimeSpan. The overridden
 * Get adds sliding expiration: a found session with a positive lifetime is extended on a
 * background task, at most once every 300 seconds. The explicit interface members forward to the
 * public methods, so interface callers of Get also get this extension.
 */
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.ORM.Provider;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Session;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.WebApi.Session;
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Provider
{
    /// <summary>
    /// 缓存会话服务(数据库存储)
    /// 服务层级:4
    /// </summary>
    public class SessionInDBCacheProvider:
        DBMemoryCacheProvider<SessionInDBMemoryModel>, ISessionCacheProvider
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dBSession">数据库会话管理接口</param>
        public SessionInDBCacheProvider(IDBSession dBSession)
            : base(dBSession, ExtendAbility.None)
        {
        }

        /// <summary>
        /// 添加会话。
        /// 添加或更新会话值为非null的属性值。
        /// </summary>
        /// <param name="group">缓存组</param>
        /// <param name="sessionKey">会话键</param>
        /// <param name="userKey">用户编号</param>
        /// <param name="data">会话数据</param>
        /// <param name="clientIp">来源ip</param>
        /// <param name="host">来源主机</param>
        /// <param name="referer">来源连接</param>
        /// <param name="userAgent">来访浏览器UA</param>
        /// <param name="timeSpan">过期时间</param>
        /// <returns>会话对象</returns>
        public SessionInDBMemoryModel Add(string group, string sessionKey, string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, TimeSpan timeSpan)
        {
            // The lifetime stored on the model is later used by Get as the length of each
            // extension.
            SessionInDBMemoryModel cacheModel = new SessionInDBMemoryModel(sessionKey, data, timeSpan)
            {
                Group = group,
                UserKey = userKey,
                ClientIp = clientIp,
                FromHost = host,
                FromReferer = referer,
                FromUserAgent = userAgent,
            };
            // The state set here travels with the model into Put; Get sets Update before its own
            // call to Put.
            cacheModel.SetState(ObjectStateType.New);
            this.Put(new SessionInDBMemoryModel[] { cacheModel });
            return cacheModel;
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
        public SessionInDBMemoryModel Add(string group, string sessionKey, string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, int minutes = 30)
        {
            // Example: minutes 90 gives a TimeSpan of 1 hour 30 minutes; zero or negative minutes
            // give a lifetime that Get never extends.
            SessionInDBMemoryModel cacheModel = new SessionInDBMemoryModel(sessionKey, data, new TimeSpan(0, minutes, 0))
            {
                Group = group,
                UserKey = userKey,
                ClientIp = clientIp,
                FromHost = host,
                FromReferer = referer,
                FromUserAgent = userAgent,
            };
            cacheModel.SetState(ObjectStateType.New);
            this.Put(new SessionInDBMemoryModel[] { cacheModel });
            return cacheModel;
        }

        #region 接口实现

        ISession? ISessionCacheProvider.Add(string group, string sessionKey, string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, int minutes)
        {
            return this.Add(group, sessionKey, userKey, data, clientIp, host, referer, userAgent, minutes);
        }

        ISession? ISessionCacheProvider.Add(string group, string sessionKey, string userKey, ISessionData data, string clientIp, string host, string referer, string userAgent, TimeSpan timeSpan)
        {
            return this.Add(group, sessionKey, userKey, data, clientIp, host, referer, userAgent, timeSpan);
        }

        ISession? ICacheProvider<ISession>.Get(string group, string sessionKey)
        {
            // This resolves to the overridden Get below, so interface reads also trigger the
            // sliding extension.
            return this.Get(group, sessionKey);
        }

        ISession?[]? ICacheProvider<ISession>.GetList(string group)
        {
            //从缓存中获取会话
            ISession?[]? mcs = this.GetList(group);

            return mcs;
        }

        public override SessionInDBMemoryModel? Get(string group, string sessionKey)
        {
            SessionInDBMemoryModel? memoryModel = base.Get(group, sessionKey);
            // Missing sessions, and sessions with a zero or negative lifetime, are returned as
            // read, without extension.
            if (memoryModel == null || memoryModel.TimeSpan.Ticks == 0 || memoryModel.TimeSpan.Ticks < 0)
            {
                return memoryModel;
            }

            //延期时使用异步方式执行，提升响应速度
            new Task(() =>
            {
                //防止读会话数据时，频繁修改会话时间（使用间隔时间300秒来控制延期）
                if (DateTime.Now - memoryModel.ModifyTime > new TimeSpan(300 * TimeSpan.TicksPerSecond))
                {
                    //更新组
                    memoryModel.Group = group;

                    //延长会话时间(过期时间变更了)
                    memoryModel.ExpireAt = DateTime.Now.Add(memoryModel.TimeSpan);

                    //记录过期时间戳
                    memoryModel.Remark = memoryModel.ExpireAt.ToLongTimeStamp().ToString();

                    //记录最后更新时间
                    memoryModel.ModifyTime = DateTime.Now;

                    //覆盖式更新(延长缓存实效性)
                    memoryModel.SetState(ObjectStateType.Update);
                    // Example: lifetime 30 minutes, last modified at 10:00:00. A read at 10:06:00
                    // is more than 300 seconds later, so ExpireAt becomes 10:36:00 and ModifyTime
                    // becomes 10:06:00; a read at 10:03:00 changes nothing. Group is overwritten
                    // with the group used for this read, and Remark holds the new expiry as a
                    // timestamp string.
                    this.Put(new SessionInDBMemoryModel[] { memoryModel });

                    //显示追踪日志："组名：对象Id(对象Key) 获取成功，然后进行有效期延长，延长至：2020-03-20 14:00:30。"
                    string maskedKey = sessionKey != null && sessionKey.Length > 6 ? sessionKey.Substring(0, 6) + "***" : "***";
                    // The logged key keeps only its first six characters followed by ***, so
                    // abcdef123 becomes abcdef***. Keys of six characters or fewer, or a null key,
                    // are logged as *** alone.
                    string msgContent = $"延长缓存组{group}对象({maskedKey})有效时间至：{memoryModel.ExpireAt:yyyy-MM-dd HH:mm:ss}。";
                    new LogHook<MetaCodes>(MetaCodes.Debug_DbMemoryCache, msgContent).Debug();
                }
            }).Start();

            // The model is returned before the background task runs. It is the same instance the
            // task updates, so its ExpireAt and ModifyTime can change after the caller receives
            // it.
            return memoryModel;
        }

        ISession? ICacheProvider<ISession>.GetByFIFO(string channel)
        {
            return this.GetByFIFO(channel);
        }

        ISession? ICacheProvider<ISession>.GetByLIFO(string channel)
        {
            return this.GetByLIFO(channel);
        }
        #endregion
    }
}
