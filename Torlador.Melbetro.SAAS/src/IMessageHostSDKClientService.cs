using Torlador.Melbetro.Client;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// Client for the message host; registration and publishing calls are scoped by host key.
    /// </summary>
    public interface IMessageHostSDKClientService : IService
    {
        /// <summary>
        /// MessageTypeRegister
        /// </summary>
        Task<ApiRequestResult> MessageTypeRegisterAsync(string hostKey, string msgTypeName, string msgTypeGuid, string scope, string schema, string description);

        /// <summary>
        /// PublisherRegister
        /// </summary>
        Task<ApiRequestResult> PublisherRegisterAsync(string hostKey, string msgTypeFullName, string description);

        /// <summary>
        /// SubscriberRegister
        /// </summary>
        Task<ApiRequestResult> SubscriberRegisterAsync(string hostKey, string channelName, ChannelProtocolType channelProtocol, string handlerType, string messageType, bool enable, string description);

        /// <summary>
        /// 获取订阅的消息密钥列表
        /// </summary>
        /// <param name="hostKey"></param>
        /// <returns></returns>
        Task<string[]> GetMessageKeyListAsync(string hostKey);

        /// <summary>
        /// 退订消息
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="description"></param>
        /// <typeparam name="TMessage"></typeparam>
        /// <returns></returns>
        Task<ApiRequestResult> UnsubscribeAsync<TMessage>(string hostKey, string description) where TMessage : SubscribeMessage;

        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="msg"></param>
        /// <param name="publishPolicy"></param>
        /// <param name="receipt"></param>
        /// <param name="cronExpression"></param>
        /// <param name="description"></param>
        /// <typeparam name="TMessage"></typeparam>
        /// <returns></returns>
        Task<ApiRequestResult> PublishAsync<TMessage>(string hostKey, TMessage msg, MessagePublishPolicy publishPolicy = MessagePublishPolicy.All, bool receipt = true, string cronExpression = "", string description = "") where TMessage : SubscribeMessage;

        /// <summary>
        /// 发布报文
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="msgKey"></param>
        /// <param name="messageType"></param>
        /// <param name="msgBodyString"></param>
        /// <param name="formatType"></param>
        /// <param name="publishPolicy"></param>
        /// <param name="receipt"></param>
        /// <param name="cronExpression"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        Task<ApiRequestResult> PublishAsync(string hostKey,
            string msgKey, string messageType, string msgBodyString, BodyFormatType formatType,
            MessagePublishPolicy publishPolicy = MessagePublishPolicy.All, bool receipt = true, string cronExpression = "", string description = "");
    }
}
