using Torlador.Melbetro.Core;
using Torlador.Melbetro.Provider;
using System;

namespace Torlador.Melbetro.Cache
{
    /// <summary>
    /// 缓存频道服务接口
    /// </summary>
    public interface ICacheChannelService:IService,IExtendAbility
    {
        /// <summary>
        /// 缓存频道(通道)名称
        /// </summary>
        string ChannelName { get; }
        /// <summary>
        /// 通道描述
        /// </summary>
        string Description { get; }
        /// <summary>
        /// 缓存服务提供器
        /// </summary>
        ICacheProvider<ICacheObject> CacheProvider { get; }
        /// <summary>
        /// 补偿器，用于失效的缓存内容的加载和补偿（如果开启时，如果Cache失效Get为null，补偿器自动向数据源重新获取并更新缓存）。
        /// </summary>
        ICacheCompensatorService Compensator { get; internal set; }

        /// <summary>
        /// 缓存数据
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <param name="expireAt">过期时间</param>
        /// <param name="description"></param>
        /// <returns></returns>
        void PutData<TData>(string key, TData data, DateTime expireAt, string description = "");
        /// <summary>
        /// 缓存数据
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <param name="timeSpan">缓存时间</param>
        /// <param name="description"></param>
        /// <returns></returns>
        void PutData<TData>(string key, TData data, TimeSpan timeSpan, string description = "");
        /// <summary>
        /// 获取频道中的所有缓存内容
        /// </summary>
        /// <returns></returns>
        ICacheObject[] GetList();

        /// <summary>
        /// 根据Key获取缓存
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        ICacheObject? Get(string key);
        /// <summary>
        /// Typed counterpart of Get. The result type is nullable, so callers must handle a missing
        /// or expired key. Per the Compensator description, an enabled compensator may reload such
        /// a key from the data source instead. PutData has two overloads: one takes an absolute
        /// expiry time and one takes a duration. Both may overwrite an existing key. Contains lets
        /// callers check for a key first, and RemoveExpired compares entries against the time it is
        /// given rather than reading the clock itself.
        /// </summary>
        TData? GetData<TData>(string key);
        /// <summary>
        /// 检查Key在缓存中是否已经存在
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        bool Contains(string key);
        /// <summary>
        /// 根据Key移除缓存
        /// </summary>
        /// <param name="key"></param>
        void Remove(string key);
        /// <summary>
        /// 移除超时的缓存
        /// </summary>
        /// <param name="now"></param>
        void RemoveExpired(DateTime now);
        /// <summary>
        /// 清除缓存
        /// </summary>
        void Clear();
    }
}
