using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Provider;

namespace Torlador.Melbetro.Cache;

/// <summary>
/// 缓存通道集合类
/// </summary>
public class CacheChannelHubService : BaseService,ICacheChannelHubService
{
    /// <summary>
    /// 服务生命周期
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

    /// <summary>
    /// 缓存通道容器
    /// </summary>
    private Container<ICacheChannelService> _container = new Container<ICacheChannelService>("缓存通道容器", true);

    /// <summary>
    /// 实例化缓存通道集合对象
    /// </summary>
    public CacheChannelHubService():base(false)
    {
    }

    /// <summary>
    /// 添加缓存通道
    /// </summary>
    /// <param name="cacheChannels"></param>
    public void AddCacheChannels(params ICacheChannelService[] cacheChannels)
    {
        foreach (var channel in cacheChannels)
        {
            this._container.Add(channel.ChannelName, channel);
        }
    }

    /// <summary>
    /// 添加缓存通道
    /// </summary>
    /// <param name="channelName">通道名</param>
    /// <param name="cacheProvider">缓存提供者</param>
    /// <param name="description">通道描述</param>
    public void AddCacheChannel(string channelName, ICacheProvider<ICacheObject> cacheProvider, string description)
    {
        this.AddCacheChannels(new CacheChannelService<ICacheObject>(channelName, cacheProvider, description));
    }

    /// <summary>
    /// 设置补偿者
    /// </summary>
    /// <param name="channelName">通道名</param>
    /// <param name="compensatorService">补偿者</param>
    public void SetCompensator(string channelName, ICacheCompensatorService compensatorService)
    { 
        var cacheChannel = GetCacheChannel(channelName);
        if (cacheChannel != null)
        {
            cacheChannel.Compensator = compensatorService;
        }
    }

    /// <summary>
    /// 通过缓存通道名获取缓存通道
    /// </summary>
    /// <param name="channelName"></param>
    /// <returns></returns>
    public ICacheChannelService? GetCacheChannel(string channelName)
    {
        return _container.Get(channelName);
    }

    /// <summary>
    /// 获取所有的缓存通道
    /// </summary>
    /// <returns></returns>
    public ICacheChannelService[] GetAllChannels()
    {
        return _container.GetValues().ToArray();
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
