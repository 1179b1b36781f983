/*
 * Marks an action method whose returned data is cached for ExpireMinutes minutes, either in a
 * named cache channel or with an empty channel name.
 */
using System;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// API返回数据缓存特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true )]
    public class ResponeCacheAttribute : Attribute
    {
        /// <summary>
        /// 缓存通道名
        /// </summary>
        public string CacheChannelName { get; private set; }

        /// <summary>
        /// 缓存过期时间(分钟)
        /// </summary>
        public int ExpireMinutes { get; private set; }

        /// <summary>
        /// With no channel name, CacheChannelName becomes an empty string, not null.
        /// </summary>
        public ResponeCacheAttribute(int minutes = 30)
        {
            this.CacheChannelName = "";
            this.ExpireMinutes = minutes;
        }

        public ResponeCacheAttribute(string cacheChannelName, int minutes = 30)
        {
            // An explicit channel name must be non-empty, and both null and "" throw. So an empty
            // CacheChannelName only comes from the minutes-only constructor.
            if (string.IsNullOrEmpty(cacheChannelName))
            {
                throw new ArgumentNullException("cacheChannelName");
            }
            this.CacheChannelName = cacheChannelName;
            this.ExpireMinutes = minutes;
        }
    }
}
