using Torlador.Melbetro.Core;
using Torlador.Melbetro.Provider;

namespace Torlador.Melbetro.Cache;

/// <summary>
/// 基础缓存服务
/// </summary>
/// <typeparam name="T">缓存类</typeparam>
public abstract class BaseCacheService<T> : BaseService, ICacheService<T>
    where T : ICacheObject
{
    /// <summary>
    /// 缓存通道服务
    /// </summary>
    private ICacheChannelHubService _hubService;

    /// <summary>
    /// 通道名
    /// </summary>
    public string CacheChannelName { get; private set; }
    /// <summary>
    /// 服务生命周期
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

    /// <summary>
    /// 缓存提供者
    /// </summary>
    protected ICacheProvider<ICacheObject> Provider => GetCacheChannel().CacheProvider;
    /// <summary>
    /// 实例化缓存服务
    /// </summary>
    /// <param name="channelName">通道名</param>
    public BaseCacheService(string channelName) : base(false)
    {
        CacheChannelName = channelName;
        if (string.IsNullOrWhiteSpace(channelName) || string.IsNullOrEmpty(channelName))
        {
            throw new ArgumentNullException(nameof(channelName),$"CacheBaseService的构造方法参数");
        }
        _hubService = GetService<ICacheChannelHubService>();
        if (_hubService.GetCacheChannel(this.CacheChannelName) == null)
        {
            throw new System.Exception($"缓存通道{this.CacheChannelName}不存在");
        }
    }
    /// <summary>
    /// 创建缓存服务
    /// </summary>
    /// <returns></returns>
    protected ICacheChannelService GetCacheChannel()
    {
        var channel = _hubService.GetCacheChannel(CacheChannelName);
        if (channel == null)
        {
            throw new System.Exception($"缓存通道{CacheChannelName}不存在");
        }
        return channel;
    }

    /// <summary>
    /// 通过缓存键获取缓存
    /// </summary>
    /// <param name="key">缓存键</param>
    /// <returns></returns>
    public T? Get(string key)
    {
        return ((T?)GetCacheChannel().Get(key));
    }
    /// <summary>
    /// 获取缓存列表
    /// </summary>
    /// <returns></returns>
    public T[] GetList() => Provider.GetList(CacheChannelName).Select(p => ((T)p)).ToArray();
    /// <summary>
    /// 获取缓存
    /// </summary>
    /// <typeparam name="TData">缓存对象</typeparam>
    /// <param name="key">缓存键</param>
    /// <returns></returns>
    public TData? GetData<TData>(string key)
    {
        return Provider.GetData<TData>(CacheChannelName, key);
    }

    /// <summary>
    /// 添加缓存
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    /// <param name="key">缓存键</param>
    /// <param name="data">缓存的业务数据</param>
    /// <param name="expireAt">过期时间</param>
    /// <param name="description">缓存描述</param>
    public void PutData<TData>(string key, TData data, DateTime expireAt, string description = "")
    {
        this.Provider.PutData(CacheChannelName, key, data, expireAt, description);
    }
    /// <summary>
    /// 添加缓存
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    /// <param name="key">缓存键</param>
    /// <param name="timeSpan">缓存时间，从现在开始</param>
    /// <param name="data">缓存的数据</param>
    /// <param name="description">缓存描述</param>
    public void PutData<TData>(string key, TData data, TimeSpan timeSpan, string description = "")
    {
        this.Provider.PutData<TData>(CacheChannelName, key, data, timeSpan, description);
    }

    /// <summary>
    /// 是否存在指定缓存
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool Contains(string key)
    {
        return this.Provider.Contains(CacheChannelName, key);
    }

    /// <summary>
    /// 移除缓存
    /// </summary>
    /// <param name="key">缓存键</param>
    public void Remove(string key)
    {
        Provider.Remove(CacheChannelName, key);
    }
    /// <summary>
    /// 移除指定时间过期的缓存
    /// </summary>
    /// <param name="now">指定时间</param>
    public void RemoveExpired(DateTime now)
    {
        Provider.RemoveExpired(CacheChannelName, now);
    }

    /// <summary>
    /// 清除
    /// </summary>
    public void Clear()
    {
        Provider.Clear(CacheChannelName);
    }
}
