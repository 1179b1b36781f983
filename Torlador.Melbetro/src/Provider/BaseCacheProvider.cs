using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Provider;

/// <summary>
/// 缓存提供者基类：扩展功能（FIFO/LIFO）由构造参数决定，存取由各提供者实现
/// </summary>
/// <typeparam name="T">缓存对象类型</typeparam>
public abstract class BaseCacheProvider<T> : BaseService, ICacheProvider<T> where T : ICacheObject
{
    /// <summary>
    /// 扩展功能选项
    /// </summary>
    private readonly ExtendAbility _ability;

    /// <summary>
    /// 构造方法
    /// </summary>
    /// <param name="ability">扩展功能选项</param>
    protected BaseCacheProvider(ExtendAbility ability) : base(false)
    {
        _ability = ability;
    }

    /// <summary>
    /// 服务生命周期
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

    /// <summary>
    /// 是否启用先进先出
    /// </summary>
    public bool FIFOEnable => (_ability & ExtendAbility.FIFO) == ExtendAbility.FIFO;

    /// <summary>
    /// 是否启用先进后出
    /// </summary>
    public bool LIFOEnable => (_ability & ExtendAbility.LIFO) == ExtendAbility.LIFO;

    /// <summary>
    /// 最大的过期时间（与 CacheObject 的过期上限相同）
    /// </summary>
    public DateTime MaxExpireAt => new DateTime(2038, 1, 17, 3, 14, 7);

    /// <summary>
    /// 缓存作用域
    /// </summary>
    public abstract CacheScopeType Scope { get; set; }

    /// <summary>
    /// 是否启用日志功能
    /// </summary>
    public abstract bool HasLog { get; }

    /// <summary>
    /// 是否启用定时清除即将过期对象功能
    /// </summary>
    public abstract bool HasTimer { get; }

    /// <summary>
    /// 放置（更新）缓存对象
    /// </summary>
    protected abstract void Put(params T[] objs);

    public abstract void PutData<TData>(string channel, string key, TData data, DateTime expireAt, string description = "");
    public abstract void PutData<TData>(string channel, string key, TData data, TimeSpan timeSpan, string description = "");
    // the Message client (017) keeps its publishers and subscribers with no expiry
    public void PutData<TData>(string channel, string key, TData data) => PutData(channel, key, data, MaxExpireAt);
    public abstract string[] GetAllChannels();
    public abstract T[] GetList(string channel);
    public abstract T Get(string channel, string key);
    public abstract TData GetData<TData>(string channel, string key);
    public abstract T GetByFIFO(string channel);
    public abstract TData GetDataByFIFO<TData>(string channel);
    public abstract T GetByLIFO(string channel);
    public abstract TData GetDataByLIFO<TData>(string channel);
    public abstract bool Contains(string channel, string key);
    public abstract void Remove(string channel, string key);
    public abstract void RemoveExpired(string channel, DateTime now);
    public abstract void Clear(string channel);

    /// <summary>
    /// 监控信息
    /// </summary>
    public override IMonitorInfo GetMonitorInfo()
    {
        // Cache providers report no monitor information.
        return null;
    }
}
