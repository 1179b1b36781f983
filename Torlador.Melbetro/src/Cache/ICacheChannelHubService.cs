using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Cache
{
    /// <summary>
    /// 缓存通道服务集线器
    /// </summary>
    public interface ICacheChannelHubService : IService
    {
        /// <summary>
        /// 添加缓存通道
        /// </summary>
        /// <param name="cacheChannels"></param>
        void AddCacheChannels(params ICacheChannelService[] cacheChannels);

        /// <summary>
        /// 添加缓存通道
        /// </summary>
        /// <param name="channelName"></param>
        /// <param name="cacheProvider"></param>
        /// <param name="description"></param>
        void AddCacheChannel(string channelName, Provider.ICacheProvider<ICacheObject> cacheProvider,string description);

        /// <summary>
        /// 设置补偿器
        /// </summary>
        /// <param name="channelName"></param>
        /// <param name="compensatorService"></param>
        void SetCompensator(string channelName, ICacheCompensatorService compensatorService);

        /// <summary>
        /// 获取缓存频道（通道）
        /// </summary>
        /// <param name="channelName"></param>
        /// <returns></returns>
        ICacheChannelService GetCacheChannel(string channelName);

        /// <summary>
        /// 获取所有缓存通道
        /// </summary>
        /// <returns></returns>
        ICacheChannelService[] GetAllChannels();
    }
}
