namespace Torlador.Melbetro.Message
{
    /// <summary>
    /// MessageCache服务-客户端配置
    /// </summary>
    public interface IMessageCacheClientConfig : IMessageClientConfig
    {
        /// <summary>
        /// 队列通道名称
        /// </summary>
        string CacheChannelName { get; }
    }
}
