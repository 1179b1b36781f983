using Torlador.Melbetro.Core;
using Torlador.Melbetro.Provider;

namespace Torlador.Melbetro.Cache;

/// <summary>
/// 缓存通道
/// </summary>
public class CacheChannelService<T> : BaseService,ICacheChannelService,IExtendAbility
    where T : ICacheObject
{
    /// <summary>
    /// 服务生命周期
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

    /// <summary>
    /// 通道名
    /// </summary>
    public string ChannelName { get; private set; }
    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; private set; }
    /// <summary>
    /// 是否具有FIFO能力，从缓存提供者获取
    /// </summary>
    public bool FIFOAblitiy => CacheProvider.FIFOEnable;
    /// <summary>
    /// 是否具有LIFO能力，从缓存提供者获取
    /// </summary>
    public bool LIFOAblitiy => CacheProvider.LIFOEnable;
    /// <summary>
    /// 缓存提供者
    /// </summary>
    public ICacheProvider<ICacheObject> CacheProvider { get; private set; }
    /// <summary>
    /// 缓存补偿器
    /// </summary>
    public ICacheCompensatorService? Compensator { get; set; } = null;
    /// <summary>
    /// 实例化缓存通道
    /// </summary>
    /// <param name="channelName">通道名</param>
    /// <param name="provider">缓存提供者</param>
    /// <param name="description">通道说明</param>
    /// <exception cref="ArgumentNullException"></exception>
    public CacheChannelService(string channelName, ICacheProvider<ICacheObject> provider, string description) : base(false)
    {
        if (string.IsNullOrEmpty(channelName))
        {
            throw new ArgumentNullException(nameof(channelName), $"在创建对象CacheChannelService时");
        }
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider), $"在创建对象CacheChannelService时");
        }
        this.ChannelName = channelName;
        this.CacheProvider = provider;
        this.Description = description;
    }

    /// <summary>
    /// 添加缓存
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    /// <param name="key">缓存键</param>
    /// <param name="data">缓存业务数据</param>
    /// <param name="expireAt">绝对过期时间</param>
    /// <param name="description">缓存描述</param>
    public void PutData<TData>(string key, TData data, DateTime expireAt, string description = "")
    {
        CacheProvider.PutData(ChannelName, key, data, expireAt, description);
    }
    /// <summary>
    /// 添加缓存
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    /// <param name="key">缓存键</param>
    /// <param name="data">缓存的业务数据</param>
    /// <param name="timeSpan">相对和绝对时间</param>
    /// <param name="description">缓存描述</param>
    public void PutData<TData>(string key, TData data, TimeSpan timeSpan, string description = "")
    {
        CacheProvider.PutData(ChannelName, key, data, timeSpan, description);
    }

    /// <summary>
    /// 获取通道内所有可用缓存对象列表
    /// </summary>
    /// <returns></returns>
    public ICacheObject[] GetList()
    {
        return CacheProvider.GetList(ChannelName);
    }

    /// <summary>
    /// 获取缓存对象
    /// </summary>
    /// <param name="key">缓存键</param>
    /// <returns></returns>
    public ICacheObject? Get(string key)
    {
        var value = CacheProvider.Get(ChannelName, key);
        if (value == null && Compensator != null)
        {
            var data = Compensator.GetData(key);
            if (data != null)
            {
                PutData(key, data, TimeSpan.FromMinutes(5), "来自补偿服务添加，有效期5分钟");
                value = CacheProvider.Get(ChannelName, key);
            }
        }
        return (value);
    }
    /// <summary>
    /// 获取缓存对象的业务数据
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    /// <param name="key">缓存键</param>
    /// <returns></returns>
    public TData? GetData<TData>(string key)
    {
        return CacheProvider.GetData<TData>(ChannelName, key);
    }

    /// <summary>
    /// 按照指定顺序返回缓存
    /// </summary>
    /// <returns></returns>
    public ICacheObject? GetByFIFO()
    {
        return CacheProvider.GetByFIFO(ChannelName);
    }

    /// <summary>
    /// 按照指定顺序返回缓存
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    /// <returns></returns>
    public TData? GetDataByFIFO<TData>()
    {
        return CacheProvider.GetDataByFIFO<TData>(ChannelName);
    }
    /// <summary>
    /// 按照指定顺序返回缓存
    /// </summary>
    /// <returns></returns>
    public ICacheObject? GetByLIFO()
    {
        return CacheProvider.GetByLIFO(ChannelName);
    }

    /// <summary>
    /// 按照指定顺序返回缓存
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    /// <returns></returns>
    public TData? GetDataByLIFO<TData>()
    {
        return CacheProvider.GetDataByLIFO<TData>(ChannelName);
    }

    /// <summary>
    /// 是否包含指定缓存
    /// </summary>
    /// <param name="key">缓存键</param>
    /// <returns></returns>
    public bool Contains(string key)
    {
        return CacheProvider.Contains(ChannelName, key);
    }
    /// <summary>
    /// 移除缓存
    /// </summary>
    /// <param name="key">缓存键</param>
    public void Remove(string key)
    {
        CacheProvider.Remove(ChannelName, key);
    }
    /// <summary>
    /// 移除指定时间过期的缓存
    /// </summary>
    /// <param name="now">指定时间</param>
    public void RemoveExpired(DateTime now)
    {
        CacheProvider.RemoveExpired(ChannelName, now);
    }
    /// <summary>
    /// 清除
    /// </summary>
    public void Clear()
    {
        CacheProvider.Clear(ChannelName);
    }

    /// <summary>
    /// 监控信息
    /// </summary>
    public override IMonitorInfo GetMonitorInfo()
    {
        // This service reports no monitor information.
        return null;
    }
}
