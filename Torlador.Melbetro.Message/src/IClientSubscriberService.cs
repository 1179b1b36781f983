namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;

/// <summary>
/// 服务端向客户端订阅消息服务
/// </summary>
internal interface IClientSubscriberService : IService
{
    /// <summary>
    /// 订阅者注册，向服务端提交订阅申请
    /// </summary>
    /// <param name="channelName">消息发送通道名称</param>
    /// <param name="handlerType">消息处理函数类型</param>
    /// <param name="messageType">消息类型</param>
    /// <param name="description">描述说明</param>
    /// <returns>请求是否提交成功</returns>
    Task<SendMessageResult> SubscriberRegister(string channelName, Type handlerType, Type messageType, string description);

    /// <summary>
    /// 取消订阅指定类型的消息
    /// </summary>
    /// <typeparam name="TMessage">消息类型</typeparam>
    /// <param name="channelName">消息通道名称</param>
    /// <param name="description">描述说明</param>
    /// <returns>取消申请是否提交成功</returns>
    Task<SendMessageResult> Unsubscribe<TMessage>(string channelName, string description) where TMessage : SubscribeMessage;

    /// <summary>
    /// 获取json的body消息
    /// </summary>
    /// <param name="body"></param>
    /// <param name="bodyFormat"></param>
    /// <returns></returns>
    string GetMessageBodyString(IMessage body, BodyFormatType bodyFormat = BodyFormatType.Json);
}
