using Torlador.Melbetro.Client;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 提供消息服务的管理及相关操作的接口
    /// </summary>
    public interface IMessageSDKService : IService
    {
        #region Message Type
        /// <summary>
        /// 发布消息类型
        /// </summary>
        /// <param name="hostKey">消息宿主的Key</param>
        /// <param name="msgTypeName">消息类型的名称</param>
        /// <param name="msgTypeGuid"></param>
        /// <param name="scope">命名空间信息</param>
        /// <param name="schema">消息的架构信息</param>
        /// <param name="description">注册消息类型的描述</param>
        /// <returns></returns>
        Task<ApiRequestResult> MessageTypeRegister(string hostKey, string msgTypeName, string msgTypeGuid, string scope, string schema, string description);
        #endregion

        #region Publisher
        /// <summary>
        /// 发布者注册
        /// </summary>
        /// <param name="hostKey">消息宿主的Key</param>
        /// <param name="msgTypeFullName"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        Task<ApiRequestResult> PublisherRegister(string hostKey, string msgTypeFullName, string description);
        #endregion

        #region Subscriber
        /// <summary>
        /// 消息订阅
        /// </summary>
        /// <param name="hostKey">消息宿主的Key</param>
        /// <param name="channelName">订阅的通道名称</param>
        /// <param name="channelProtocol">推送通道的协议类型</param>
        /// <param name="handlerType">消息推送WebApi的接受方法的类型</param>
        /// <param name="messageType">关联消息类型的完整名称</param>
        /// <param name="enable">启用</param>
        /// <param name="description">订阅的描述</param>
        Task<ApiRequestResult> SubscriberRegister(string hostKey, string channelName, ChannelProtocolType channelProtocol, string handlerType, string messageType, bool enable, string description);
        /// <summary>
        /// 返回指定Host的可用消息key列表
        /// </summary>
        /// <param name="hostKey"></param>
        /// <returns></returns>
        Task<string[]> GetMessageKeyList(string hostKey);
        /// <summary>
        /// 退订消息
        /// </summary>
        /// <typeparam name="TMessage">消息类型</typeparam>
        /// <param name="hostKey">消息宿主的Key</param>
        /// <param name="description">退订的描述信息</param>
        /// <returns></returns>
        Task<ApiRequestResult> Unsubscribe<TMessage>(string hostKey, string description) where TMessage : MessageBase;
        #endregion

        #region Send Message
        /// <summary>
        /// 推送消息
        /// </summary>
        /// <typeparam name="TMessage"></typeparam>
        /// <param name="hostKey"></param>
        /// <param name="msg"></param>
        /// <param name="publishPolicy"></param>
        /// <param name="receipt"></param>
        /// <param name="cronExpression"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        Task<ApiRequestResult> Publish<TMessage>(string hostKey, TMessage msg, MessagePublishPolicy publishPolicy = MessagePublishPolicy.Actual, bool receipt = true, string cronExpression = "", string description = "") where TMessage : MessageBase;
        /// <summary>
        /// 推送消息
        /// </summary>
        /// <param name="hostKey">消息宿主的Key</param>
        /// <param name="msgKey">消息的Key(必须唯一)</param>
        /// <param name="messageType">消息类型，消息类型的完整名称，包含程序集名称</param>
        /// <param name="msgBodyString">消息内容</param>
        /// <param name="formatType">消息内容的格式信息: json, xml, @bytes或者自定义的信息序列化的(base64)文本格式</param>
        /// <param name="publishPolicy">消息推送的策略</param>
        /// <param name="receipt">是否需要状态回执</param>
        /// <param name="cronExpression">定时消息时使用Cron表达式</param>
        /// <param name="description">消息描述</param>
        /// <returns></returns>
        Task<ApiRequestResult> Publish(string hostKey, string msgKey, string messageType, string msgBodyString,
            BodyFormatType formatType,
            MessagePublishPolicy publishPolicy = MessagePublishPolicy.Actual,
            bool receipt = true, string cronExpression = "", string description = ""
            );
        #endregion
    }
}
