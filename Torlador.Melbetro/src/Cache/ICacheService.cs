using Torlador.Melbetro.Core;
using System;

namespace Torlador.Melbetro.Cache
{
    /// <summary>
    /// 缓存服务
    /// </summary>
    public interface ICacheService<T> : IService
        where T:ICacheObject
    {
        /// <summary>
        /// 缓存频道名称
        /// </summary>
        string CacheChannelName { get; }
        
        /// <summary>
        /// 检查Key在缓存中是否已经存在
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        bool Contains(string key);
        
        /// <summary>
        /// 根据Key获取缓存
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        T? Get(string key);

        /// <summary>
        /// 获取频道中的所有缓存内容
        /// </summary>
        /// <returns></returns>
        T[] GetList();

        /// <summary>
        /// 根据Key和类型获取值
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        TData? GetData<TData>(string key);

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
