using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.Hosts
{
    /// <summary>
    /// 消息服务器服务
    /// </summary>
    public interface IMessageClientHostService : IPublisherService, ISubscriberService
    {
        /// <summary>
        /// 获取 Http客户端配置
        /// </summary>
        /// <returns></returns>
        IMessageHttpClientConfig GetMessageHttpClientConfig();
        /// <summary>
        /// 获取 WebSocket客户端 配置
        /// </summary>
        /// <returns></returns>
        IMessageWebSocketClientConfig GetMessageWebSocketClientConfig();
        /// <summary>
        /// 获取 PipeClient客户端侧参数
        /// </summary>
        /// <returns></returns>
        IMessagePipeClientConfig GetMessagePipeClientConfig();
        /// <summary>
        /// 检查订阅的频道标识
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        bool CheckMessageChannel(string channel);
        /// <summary>
        /// 检查访问令牌
        /// </summary>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        bool CheckMessageHostAccessToken(string accessToken);
        /// <summary>
        /// 初始化消息服务器
        /// </summary>
        /// <returns></returns>
        Task InitialMessageHost();
        /// <summary>
        /// 指定订阅者（服务处理器）订阅
        /// </summary>
        Task SubscribeAsync<THandler>() where THandler : class, IMessageHandlerService, new();
        /// <summary>
        /// 注册消息发布者
        /// </summary>
        Task PublisherRegisterAsync<TMessage>() where TMessage : PublishMessage;
    }
}
