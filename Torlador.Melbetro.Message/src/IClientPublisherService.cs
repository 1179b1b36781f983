namespace Torlador.Melbetro.Message;

using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Core;
using System.Threading.Tasks;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端消息发送服务
/// </summary>
internal interface IClientPublisherService : IService
{
    /// <summary>
    /// 向服务端提交发布器注册申请
    /// </summary>
    /// <param name="channelName">消息发送通道名称</param>
    /// <param name="messageSchema">消息范式</param>
    /// <param name="description">发布描述</param>
    /// <returns></returns>
    Task<SendMessageResult> PublisherRegister(string channelName, IMessageSchema messageSchema, string description);

    /// <summary>
    /// 提交发布请求
    /// </summary>
    /// <param name="channelName">消息发送通道名称</param>
    /// <param name="message">消息实例，该实例应继承自Message类</param>
    /// <param name="publishPolicy">消息发布策略</param>
    /// <param name="receipt">是否需要对方确认收到消息</param>
    /// <param name="cronExpression">cron表达式，仅当消息发布策略为定时任务时才有意义</param>
    /// <returns></returns>
    Task<SendMessageResult> SubmitPublishMessageRequest(string channelName, IMessage message, MessagePublishPolicy publishPolicy = MessagePublishPolicy.Broadcast, bool receipt = true, string cronExpression = "");

    /// <summary>
    /// 提交发布请求
    /// </summary>
    /// <param name="channelName">消息发送通道名称</param>
    /// <param name="msgKey">消息唯一标识</param>
    /// <param name="messageSchema">消息范式</param>
    /// <param name="msgTypeFullName">消息完整类型名称（含命名空间）</param>
    /// <param name="msgBodyString">消息体</param>
    /// <param name="bodyFormat">消息体内容格式</param>
    /// <param name="publishPolicy">消息发布策略</param>
    /// <param name="receipt">是否需要对方确认收到消息</param>
    /// <param name="cronExpression">cron表达式，仅当消息发布策略为定时任务时才有意义</param>
    /// <returns></returns>
    Task<SendMessageResult> SubmitPublishMessageRequest(string channelName, string msgKey, IMessageSchema messageSchema, string msgTypeFullName, string msgBodyString, BodyFormatType bodyFormat = BodyFormatType.Json, MessagePublishPolicy publishPolicy = MessagePublishPolicy.Broadcast, bool receipt = true, string cronExpression = "");

    /// <summary>
    /// 提交发布请求
    /// </summary>
    /// <param name="channelName">消息发送通道名称</param>
    /// <param name="msgKey">消息唯一标识</param>
    /// <param name="messageSchema">消息范式</param>
    /// <param name="msgTypeFullName">消息类型完整类型名称（含命名空间）</param>
    /// <param name="msgBody">消息体json，消息体格式为{"Body":{},"Header":{}}</param>
    /// <param name="compress">是否压缩(gzip压缩)</param>
    /// <param name="publishPolicy">消息发布策略</param>
    /// <param name="receipt">是否需要对方确认收到消息</param>
    /// <param name="cronExpression">cron表达式，仅当消息发布策略为定时任务时才有意义</param>
    /// <returns></returns>
    Task<SendMessageResult> SubmitPublishMessageRequest(string channelName, string msgKey, IMessageSchema messageSchema, string msgTypeFullName, JsonObject msgBody, bool compress = false, MessagePublishPolicy publishPolicy = MessagePublishPolicy.Broadcast, bool receipt = true, string cronExpression = "");

    /// <summary>
    /// 【不推荐】发送消息
    /// </summary>
    /// <typeparam name="T">消息类型</typeparam>
    /// <param name="channelName">消息发送通道名称</param>
    /// <param name="message">消息内容</param>
    /// <returns>发送结果</returns>
    Task<SendMessageResult> SendMessageAsync<T>(string channelName, T message) where T : IMessage;
}
