/*
 * Gives one named channel over a shared cache provider. Every data call is forwarded to the
 * provider with the fixed ChannelName as its first argument, so two instances built with the same
 * name and the same provider reach the same entries. The constructor checks the name and provider
 * once, and after that the channel holds no state of its own. The FIFO and LIFO flags are read
 * from the provider on each access.
 */
using System;

using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Core.Cache;
using Microsoft.ClearScript;

namespace Torlador.Melbetro.Core.Cache
{
    /// <summary>
    /// 通道,如果声明相同的通道名，那么会被当着同一个主题
    /// </summary>
    public class CacheChannelService<T> : BaseService, ICacheChannelService where T : ICacheObject
    {

        /// <summary>
        /// Reports ServiceLifeScope.Sington for every instance, whatever the channel name or
        /// provider.
        /// </summary>
        public override ServiceLifeScope LifeScope { get { return ServiceLifeScope.Sington; } }


        public string ChannelName { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// These read the provider's flags on every access rather than copying them at
        /// construction, so they follow the provider if its flags change.
        /// </summary>
        public bool FIFOAblitiy { get { return CacheProvider.FIFOEnable; } }
        public bool LIFOAblitiy { get { return CacheProvider.LIFOEnable; } }

        /// <summary>
        /// The provider is not scoped to this channel; keys are kept apart only because every call
        /// passes ChannelName along with them.
        /// </summary>
        public ICacheProvider<ICacheObject> CacheProvider { get; private set; }


        /// <summary>
        /// 通道
        /// </summary>
        /// <param name="channelName">通道名</param>
        /// <param name="provider">缓存数据提供程序</param>
        /// <param name="description"></param>
        public CacheChannelService(string channelName, ICacheProvider<ICacheObject> provider, string description) : base(false)
        {
            // string.IsNullOrEmpty raises the same ArgumentNullException for both "" and null. The
            // description is not checked and may be null.
            if (string.IsNullOrEmpty(channelName)) { throw new ArgumentNullException("channelName", "在创建对象CacheChannelService时"); }
            if (provider == null) { throw new ArgumentNullException("provider", "在创建对象CacheChannelService时"); }
            ChannelName = channelName;
            CacheProvider = provider;
            Description = description;
        }



        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="key">keyKey</param>
        /// <param name="data">缓存的数据</param>
        /// <param name="expireAt">失效时间</param>
        /// <param name="description">描述</param>
        public void PutData<TData>(string key, TData data, DateTime expireAt, string description = "")
        {
            // expireAt is an absolute moment and is passed through unchanged; the overload below
            // takes a relative span instead.
            CacheProvider.PutData<TData>(ChannelName, key, data, expireAt, description);
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="key">keyKey</param>
        /// <param name="data">缓存的数据</param>
        /// <param name="timeSpan">失效时间</param>
        /// <param name="description">描述</param>
        public void PutData<TData>(string key, TData data, TimeSpan timeSpan, string description = "")
        {
            CacheProvider.PutData<TData>(ChannelName, key, data, timeSpan, description);
        }


        /// <summary>
        /// 获取通道下缓存数据（按时间从最新获取排序，并排除了失效的数据），该调用不会获取原始的Bytes缓存数据
        /// </summary>
        /// <returns></returns>
        public ICacheObject[] GetList()
        {
            // Any ordering, expiry filtering or byte omission comes from the provider; this method
            // only supplies the channel name.
            return CacheProvider.GetList(ChannelName);
        }

        /// <summary>
        /// 根据缓存key,获取值缓存的Class对象数据
        /// </summary>
        /// <returns></returns>
        public ICacheObject Get(string key)
        {
            return CacheProvider.Get(ChannelName, key);
        }

        /// <summary>
        /// 根据缓存key,获取值缓存的Class对象数据
        /// </summary>
        /// <returns></returns>
        public TData? GetData<TData>(string key)
        {
            return CacheProvider.GetData<TData>(ChannelName, key);
        }

        /// <summary>
        /// 获取第一条缓存数据
        /// </summary>
        /// <returns></returns>
        public ICacheObject GetByFIFO()
        {
            // Which entry counts as first is decided by the provider; callers can consult
            // FIFOAblitiy beforehand.
            return CacheProvider.GetByFIFO(ChannelName);
        }

        /// <summary>
        /// 获取第一条缓存数据
        /// </summary>
        /// <returns></returns>
        public TData? GetDataByFIFO<TData>()
        {
            return CacheProvider.GetDataByFIFO<TData>(ChannelName);
        }


        /// <summary>
        /// 获取第一条缓存数据
        /// </summary>
        /// <returns></returns>
        public ICacheObject GetByLIFO()
        {
            // Picks by LIFO through the provider even though the summary repeats the FIFO wording;
            // LIFOAblitiy reflects the provider's support.
            return CacheProvider.GetByLIFO(ChannelName);
        }

        /// <summary>
        /// 获取第一条缓存数据
        /// </summary>
        /// <returns></returns>
        public TData? GetDataByLIFO<TData>()
        {
            return CacheProvider.GetDataByLIFO<TData>(ChannelName);
        }
        /// <summary>
        /// 是否包含缓存数据
        /// </summary>
        /// <returns></returns>
        public bool Contains(string key)
        {
            return CacheProvider.Contains(ChannelName, key);
        }

        /// <summary>
        /// 删除缓存数据
        /// </summary>
        public void Remove(string key)
        {
            CacheProvider.Remove(ChannelName, key);
        }


        /// <summary>
        /// 删除超时的缓存数据
        /// </summary>
        public void RemoveExpired(DateTime now)
        {
            // The caller supplies the cut-off time, so expiry is judged by the caller's clock and
            // not by a clock read here.
            CacheProvider.RemoveExpired(ChannelName, now);
        }

        /// <summary>
        /// 清除所有的缓存数据
        /// </summary>
        public void Clear()
        {
            // Only this channel's name is passed, so the clear request is limited to this channel.
            CacheProvider.Clear(ChannelName);
        }

        public override object GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
