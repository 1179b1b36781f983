/*
 * A typed cache of T objects, grouped into named channels and keyed within each. Data goes in with
 * an absolute DateTime expiry or a TimeSpan. It comes out by key, or in first-in or last-in order
 * when FIFOEnable or LIFOEnable is set. RemoveExpired takes the current time from the caller.
 */
using Torlador.Melbetro.Cache;

namespace Torlador.Melbetro.Provider;

public interface ICacheProvider<T> : Core.IService where T : Cache.ICacheObject
{
    bool FIFOEnable { get; }
    bool LIFOEnable { get; }
    /// <summary>
    /// 作用域
    /// </summary>
    CacheScopeType Scope { get; set; }
    /// <summary>
    /// 最大的过期时间
    /// </summary>
    DateTime MaxExpireAt { get; }
    void PutData<TData>(string channel, string key, TData data, DateTime expireAt, string description = "");
    void PutData<TData>(string channel, string key, TData data, TimeSpan timeSpan, string description = "");

    string[] GetAllChannels();
    T[] GetList(string channel);

    T Get(string channel, string key);
    TData GetData<TData>(string channel, string key);

    T GetByFIFO(string channel);
    TData GetDataByFIFO<TData>(string channel);

    T GetByLIFO(string channel);
    TData GetDataByLIFO<TData>(string channel);

    bool Contains(string channel, string key);
    void Remove(string channel, string key);
    void RemoveExpired(string channel, DateTime now);
    /// <summary>
    /// 清除某一个类型的缓存,channel为空则清除该类型所有Channel的缓存
    /// </summary>
    /// <param name="channel"></param>
    void Clear(string channel);
}
