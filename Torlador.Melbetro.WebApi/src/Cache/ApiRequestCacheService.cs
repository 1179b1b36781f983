/*
 * Caches API responses for GET requests in a named cache channel, keyed by the full request URL.
 * Both interface methods find the channel the same way. A non-empty channel name from the caller
 * wins; otherwise the name given to the constructor is used, and the channel is looked up through
 * the channel hub service. A read and a write with the same URL and channel name therefore reach
 * the same entry.
 */
using System;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Microsoft.AspNetCore.Http;

namespace Torlador.Melbetro.WebApi.Cache
{
    /// <summary>
    /// API请求缓存服务，用于缓存请求响应数据
    /// </summary>
    public class ApiRequestCacheService : Torlador.Melbetro.Cache.BaseCacheService<CacheObject>, Torlador.Melbetro.WebApi.Action.IApiCacheService
    {
        /// <summary>
        /// 默认
        /// </summary>
        public static ICacheProvider<ICacheObject> DefaultProvider { get; private set; } = new MemoryCacheProvider<CacheObject>();


        /// <inheritdoc />
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="channelName"></param>
        public ApiRequestCacheService(string channelName) : base(channelName) { }


        /// <summary>
        /// Returns what the channel's provider holds under the request URL. A non-GET request, or a
        /// channel name the hub cannot resolve, throws instead of returning.
        /// </summary>
        IResponseResult IApiCacheService.GetCacheData(HttpRequest request, string cacheChannelName)
        {
            if (request.Method != "GET") { throw new System.Exception("API请求缓存仅支持GET请求"); }

            string key = GetKey(request);

            // Example: null or "" for cacheChannelName falls back to CacheChannelName, while
            // "orders" selects the "orders" channel for this call only.
            string channelName = string.IsNullOrEmpty(cacheChannelName) ? CacheChannelName : cacheChannelName;
            var channel = base.GetService<ICacheChannelHubService>().GetCacheChannel(channelName);
            if (channel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }
            return channel.CacheProvider.GetData<IResponseResult>(channelName, key);

        }

        /// <summary>
        /// The GET check runs before the null check, so a non-GET request throws even when
        /// responseData is null. A null response on a GET request is skipped without touching the
        /// channel.
        /// </summary>
        void IApiCacheService.PutCacheData(HttpRequest request, IResponseResult responseData, int minutes, string cacheChannelName)
        {
            if (request.Method != "GET") { throw new System.Exception("API请求缓存仅支持GET请求"); }
            if (responseData == null) { return; }
            string key = GetKey(request);

            string channelName = string.IsNullOrEmpty(cacheChannelName) ? CacheChannelName : cacheChannelName;
            var channel = base.GetService<ICacheChannelHubService>().GetCacheChannel(channelName);
            if (channel == null)
            {
                throw new System.Exception("缓存通道" + channelName + "不存在");
            }
            // TimeSpan(0, minutes, 0) turns the minutes into a lifetime. For example, 90 becomes
            // one hour thirty minutes and 0 gives a zero span.
            channel.CacheProvider.PutData<IResponseResult>(channelName, key, responseData, new TimeSpan(0, minutes, 0));

        }

        private string GetKey(HttpRequest request)
        {
            // The key is the full URL, so each distinct URL has its own entry.
            return request.Url();
        }

        /// <summary>
        /// 获取监控信息
        /// </summary>
        /// <returns></returns>
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
