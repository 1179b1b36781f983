/*
 * Keeps web sessions in a cache service that the static constructor resolves once, and gives each
 * new session a lower-case GUID token. AddSession stores the user, data and request details with a
 * lifetime in minutes and logs when the session expires. GetSessionData and ExistSession compare
 * ExpireAt with the current time and remove an expired entry when they meet one, so expiry is
 * applied on access. ResetSession moves a live session to a new token with a fresh lifetime.
 * GetSessionInfo flattens every cached session into a DataTable for monitoring.
 */
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.Web.Core;
using System;
using System.Data;

namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// 会话容器
    /// 使用DataCache进行会话缓存
    /// </summary>
    [MyClass("会话容器", MyClassAttribute.ClassType.Service)]
    public static class SessionContainer
    {
        /// <summary>
        /// Web会话缓存
        /// </summary>
        static ISessionCacheService _cache;

        public static Type CacheProvider
        {
            get
            {
                return _cache.CacheProvider;
            }
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static SessionContainer()
        {
            // Runs before the first use of any member; if it throws, the type fails with
            // TypeInitializationException on every later access.
            _cache = ServicesContainer.GetService<ISessionCacheService>(new SessionCacheService());
            if (_cache == null)
                throw new System.Exception("未找到IWebCacheService服务，请注册WebCacheService服务。");
        }

        /// <summary>
        /// 添加会话
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="data">会话数据</param>
        /// <param name="clientIp">访问者IP</param>
        /// <param name="host">访问IP</param>
        /// <param name="referer">引用</param>
        /// <param name="userAgent">浏览器代理</param>
        /// <param name="minutes">会话有效时间(分钟)</param>
        /// <returns>会话key</returns>
        public static string AddSession(string userName, object data, string clientIp, string host, string referer, string userAgent, int minutes = 30)
        {
            //生成会话令牌
            var tmpToken = CreateToken();
            //添加缓存
            var tmpSession = _cache.Add(tmpToken, userName, data, clientIp, host, referer, userAgent, minutes);
            // The log service is resolved for this user, and the message records the client
            // address, the token and the expiry time to the second.
            ServicesContainer.GetService<ILogService>(user: userName)
                .Info(string.Format("来自{0}会话({1})已建立,有效时间至：{2}。", clientIp, tmpToken, tmpSession.ExpireAt.ToString("yyyy-MM-dd HH:mm:ss")), "AddSession", DateTime.Now.ToShortTimeStamp());
            return tmpToken;
        }

        /// <summary>
        /// 添加会话
        /// </summary>
        /// <param name="key">会话key</param>
        /// <param name="userName">用户名</param>
        /// <param name="data">会话数据</param>
        /// <param name="clientIp">访问者IP</param>
        /// <param name="host">访问IP</param>
        /// <param name="referer">引用</param>
        /// <param name="userAgent">浏览器代理</param>
        /// <param name="minutes">会话有效时间(分钟)</param>
        /// <returns>会话key</returns>
        static string AddSession(string key, string userName, object data, string clientIp, string host, string referer, string userAgent, int minutes = 30)
        {
            //添加缓存
            var tmpSession = _cache.Add(key, userName, data, clientIp, host, referer, userAgent, minutes);
            ServicesContainer.GetService<ILogService>(user: userName)
                .Info(string.Format("来自{0}会话({1})已建立,有效时间至：{2}。", clientIp, key, tmpSession.ExpireAt.ToString("yyyy-MM-dd HH:mm:ss")), "AddSession", DateTime.Now.ToShortTimeStamp());
            return key;
        }

        /// <summary>
        /// 生成会话令牌
        /// </summary>
        /// <returns></returns>
        static string CreateToken()
        {
            // Guid.ToString() gives the 36-character hyphenated form, lower-cased here.
            return Guid.NewGuid().ToString().ToLower().Trim();
        }

        /// <summary>
        /// 获取会话
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>会话数据</returns>
        public static ISession GetSession(string key)
        {
            // Makes no ExpireAt check, unlike GetSessionData and ExistSession, so it may return a
            // session that has already expired.
            return _cache.Get(key);
        }

        /// <summary>
        /// 获取会话
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>会话数据</returns>
        public static T GetSessionData<T>(string key)
        {
            // Returns default(T) for a missing key and for an expired one alike, so a null or zero
            // result cannot tell them apart; an expired session found here is removed.
            T data = default(T);
            var tmpSession = _cache.Get(key);
            if (tmpSession != null)
            {
                // The expiry must be strictly later than now, so a session whose ExpireAt equals
                // the current time counts as expired.
                if (tmpSession.ExpireAt > DateTime.Now)
                {
                    data = tmpSession.GetData<T>();
                }
                else
                {
                    RemoveSession(key);
                }
            }
            return data;
        }

        /// <summary>
        /// 检查会话是否存在
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>存在状态：true-存在; false-不存在</returns>
        public static bool ExistSession(string key)
        {
            bool result = false;
            // Besides answering, this removes an expired session it finds, so a later GetSession
            // for that key goes to the cache after the removal.
            var tmpSession = _cache.Get(key);
            if (tmpSession != null)
            {
                if (tmpSession.ExpireAt > DateTime.Now)
                {
                    result = true;
                }
                else
                {
                    RemoveSession(key);
                }
            }
            return result;
        }

        /// <summary>
        /// 重置会话
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="host">主机</param>
        /// <param name="referer">引用</param>
        /// <param name="userAgent">浏览器代理</param>
        /// <param name="minutes">分钟</param>
        /// <returns></returns>
        public static string ResetSession(string key, string host, string referer, string userAgent, int minutes = 30)
        {
            string result = "";
            var tmpSession = _cache.Get(key);
            // Only a live session is moved. Its user, data and client IP are copied through the
            // public AddSession, which issues a new token, logs the event and applies the given
            // host, referer, user agent and a full new lifetime.
            if (tmpSession != null && tmpSession.ExpireAt > DateTime.Now)
            {
                result = AddSession(tmpSession.UserId, tmpSession.GetData<object>(), tmpSession.ClientIP,
                    host, referer, userAgent, minutes);
                // The old key is removed on a background task, so for a short time both keys may
                // resolve; an unknown or expired key returns an empty string and starts no task.
                System.Threading.Tasks.Task tmpTask = new System.Threading.Tasks.Task(() =>
                   {
                       RemoveSession(key);
                   });
                tmpTask.Start();
            }
            return result;
        }

        /// <summary>
        /// 移除会话
        /// </summary>
        /// <param name="key">key</param>
        public static void RemoveSession(string key)
        {
            // Remove is called only for a key that the cache's Get returns.
            if (_cache.Get(key) != null)
            {
                _cache.Remove(key);
            }
        }

        /// <summary>
        /// 移除全部
        /// </summary>
        public static void RemoveAll()
        {
            _cache.RemoveAll();
        }

        /// <summary>
        /// 获取监控信息
        /// </summary>
        /// <returns></returns>
        public static ISession[] GetMonitorInfo()
        {
            // Returns the cache's full list without filtering on ExpireAt.
            return _cache.GetList();
        }

        #region 扩展函数

        /// <summary>
        /// Builds nine string columns and one row per session. timeSpan holds the session's
        /// TimeSpan in total seconds, and createTime and expireAt use the default DateTime
        /// formatting.
        /// </summary>
        public static DataTable GetSessionInfo()
        {
            var tmpSessions = SessionContainer.GetMonitorInfo();
            DataTable tmpTable = new DataTable();
            tmpTable.Columns.Add("key", typeof(string));
            tmpTable.Columns.Add("userId", typeof(string));
            tmpTable.Columns.Add("clientIp", typeof(string));
            tmpTable.Columns.Add("createTime", typeof(string));
            tmpTable.Columns.Add("expireAt", typeof(string));
            tmpTable.Columns.Add("timeSpan", typeof(string));
            tmpTable.Columns.Add("dataType", typeof(string));
            tmpTable.Columns.Add("host", typeof(string));
            tmpTable.Columns.Add("group", typeof(string));
            foreach (var item in tmpSessions)
            {
                tmpTable.Rows.Add(
                    item.Key,
                    item.UserId,
                    item.ClientIP,
                    item.CreateTime.ToString(),
                    item.ExpireAt.ToString(),
                    item.TimeSpan.TotalSeconds,
                    item.DataType,
                    item.Host,
                    item.Group);
            }

            return tmpTable;
        }
        #endregion
    }
}
