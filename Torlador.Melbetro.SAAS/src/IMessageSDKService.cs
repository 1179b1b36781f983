using Torlador.Melbetro.Client;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 基于消息系统的SDK服务
    /// </summary>
    public interface IMessageSDKService : IService
    {
        /// <summary>
        /// 注册消息类型
        /// </summary>
        /// <param name="msgTypeName"></param>
        /// <param name="msgTypeGuid"></param>
        /// <param name="scope"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        Task<ApiRequestResult> MessageTypeRegisterAsync(string hostKey, string msgTypeName, string msgTypeGuid, string scope, string schema, string description);


        /// <summary>
        /// 发布端 - 注册
        /// </summary>
        /// <param name="msgTypeFullName"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        Task<ApiRequestResult> PublisherRegisterAsync(string hostKey, string msgTypeFullName, string description);
        /// <summary>
        /// 订阅者：订阅消息频道
        /// </summary>
        /// <param name="channelName"></param>
        /// <param name="channelProtocol"></param>
        /// <param name="handlerType"></param>
        /// <param name="enable"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        Task<ApiRequestResult> SubscriberRegisterAsync(string hostKey, string channelName, ChannelProtocolType channelProtocol, string handlerType, string messageType, bool enable, string description);
        /// <summary>
        /// 获取消息
        /// </summary>
        /// <param name="hostKey"></param>
        /// <returns></returns>
        Task<string[]> GetMessageKeyListAsync(string hostKey);

        /// <summary>
        /// 发布端 - 注销
        /// </summary>
        /// <param name="hostKey"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        Task<ApiRequestResult> UnsubscribeAsync<TMessage>(string hostKey, string description) where TMessage : MessageBase;


        /// <summary>
        /// 发布消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="cronExpression">定时表达式</param>
        /// <param name="msg"></param>
        /// <param name="publishPolicy"></param>
        /// <param name="receipt"></param>
        /// <returns></returns>
        Task<ApiRequestResult> PublishAsync<TMessage>(string hostKey, TMessage msg,
            MessagePublishPolicy publishPolicy = MessagePublishPolicy.OnceTime,
            bool receipt = true, string cronExpression = "", string description = "") where TMessage : MessageBase;
        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="cronExpression">定时表达式</param>
        /// <param name="msgKey"></param>
        /// <param name="publishPolicy"></param>
        /// <param name="receipt"></param>
        /// <returns></returns>
        Task<ApiRequestResult> PublishAsync(string hostKey, string msgKey, string messageType, string msgBodyString, BodyFormatType formatType, MessagePublishPolicy publishPolicy = MessagePublishPolicy.OnceTime,
            bool receipt = true, string cronExpression = "", string description = "");
    }
}
