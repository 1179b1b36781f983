/*
 * Builds publish-side requests on a client host and sends them to the server over a named client
 * channel. Registration and the three publish overloads each build a request message and pass it
 * to SendMessageAsync. That method gets the channel from the channel hub in ServicesContainer,
 * waits for it to become usable, and sends. The publish overloads differ only in how the inner
 * MessageEntity body is made: from a typed message object, from a raw string in a chosen format,
 * or from a JsonObject. Each inner entity is Base64-encoded into the request, and the request
 * itself is wrapped in a second entity when sent.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message.Services;
using Exception = System.Exception;
internal class ClientPublisherService : BaseService, IClientPublisherService
{
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
    public string HostKey { get; private set; }

    public ClientPublisherService(string hostKey) : base(false)
    {
        HostKey = hostKey;
    }

    /// <summary>
    /// 发布者注册
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="messageSchema"></param>
    /// <returns></returns>
    public async Task<SendMessageResult> PublisherRegister(string channelName, IMessageSchema messageSchema, string description)
    {
        // The server receives only the schema key and the description; which channel is used is
        // decided by channelName when sending.
        var message = new ClientPublisherRegisterMessage()
        {
            MessageSchemaKey = messageSchema.SchemaKey,
            Description = description
        };
        return await SendMessageAsync(channelName, message);
    }

    /// <summary>
    /// 提交发布消息
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="message"></param>
    /// <param name="publishPolicy"></param>
    /// <param name="receipt"></param>
    /// <param name="cronExpression"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<SendMessageResult> SubmitPublishMessageRequest(string channelName, IMessage message, MessagePublishPolicy publishPolicy = MessagePublishPolicy.Queue, bool receipt = true, string cronExpression = "")
    {
        var messageType = message.GetType();
        // The message type must carry MessageSchemaBoundAttribute, because its schema key goes
        // into the request; without the attribute the call throws instead of returning a failed
        // result.
        var messageSchema = MessageEntity.GetMessageSchemaBound(messageType);
        if (messageSchema == null) throw new Exception("类" + messageType.FullName + "必须包含MessageSchemaBoundAttribute特性");
        // The whole message is serialized into a client-origin MessageEntity and Base64-encoded,
        // so the request carries the entity as text. MessageType is the type's full name, and an
        // empty cronExpression is passed through unchanged.
        var body = new ClientPublishMessageRequestMessage()
        {
            MessageEntity = MessageEntity.ToBase64(new MessageEntity(message, MessageFromHostType.Client)),
            SchemaKey = messageSchema.SchemaKey,
            MessageType = messageType.FullName,
            CronExpression = cronExpression,
            DefaultReceipt = receipt,
            PublishPolicy = publishPolicy
        };

        return await SendMessageAsync(channelName, body);
    }

    /// <summary>
    /// 提交发布消息
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="msgBodyString"></param>
    /// <param name="publishPolicy"></param>
    /// <param name="receipt"></param>
    /// <param name="cronExpression"></param>
    /// <returns></returns>
    public async Task<SendMessageResult> SubmitPublishMessageRequest(string channelName, string msgKey, IMessageSchema messageSchema, string msgTypeFullName, string msgBodyString, BodyFormatType bodyFormat = BodyFormatType.Json, MessagePublishPolicy publishPolicy = MessagePublishPolicy.Queue, bool receipt = true, string cronExpression = "")
    {
        // The caller supplies an already serialized body, so no attribute lookup happens here; the
        // schema and the type name come straight from the arguments, and the caller must keep them
        // consistent with the body.
        var msg = new MessageEntity(MessageFromHostType.Client);
        msg.SetBodyString(msgKey, msgTypeFullName, msgBodyString, bodyFormat);
        var body = new ClientPublishMessageRequestMessage()
        {
            MessageEntity = MessageEntity.ToBase64(msg),
            SchemaKey = messageSchema.SchemaKey,
            MessageType = msgTypeFullName,
            CronExpression = cronExpression,
            DefaultReceipt = receipt,
            PublishPolicy = publishPolicy
        };

        return await SendMessageAsync(channelName, body);
    }

    /// <summary>
    /// 提交发布消息
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="msgBody"></param>
    /// <param name="publishPolicy"></param>
    /// <param name="receipt"></param>
    /// <param name="cronExpression"></param>
    /// <returns></returns>
    public async Task<SendMessageResult> SubmitPublishMessageRequest(string channelName, string msgKey, IMessageSchema messageSchema, string msgTypeFullName, JsonObject msgBody, bool compress = false, MessagePublishPolicy publishPolicy = MessagePublishPolicy.Queue, bool receipt = true, string cronExpression = "")
    {
        var msg = new MessageEntity(MessageFromHostType.Client);
        // This works like the string overload, except that the body is a JsonObject and the
        // compress flag is passed through to SetBodyString.
        msg.SetBodyString(msgKey, msgTypeFullName, msgBody, compress);
        var body = new ClientPublishMessageRequestMessage()
        {
            MessageEntity = MessageEntity.ToBase64(msg),
            SchemaKey = messageSchema.SchemaKey,
            MessageType = msgTypeFullName,
            CronExpression = cronExpression,
            DefaultReceipt = receipt,
            PublishPolicy = publishPolicy
        };

        return await SendMessageAsync(channelName, body);
    }

    #region 服务端插入消息
    /// <summary>
    /// Every request method here ends in this call. An empty channel name or an unusable channel
    /// comes back as a SendMessageResult with false, not as an exception.
    /// </summary>
    public async Task<SendMessageResult> SendMessageAsync<T>(string channelName, T message) where T : IMessage
    {
        if (string.IsNullOrEmpty(channelName)) return new SendMessageResult(false, "仅在客户端与服务端同在一个应用时，参数channelName可以为空");
        // The hub is looked up on each call, so the channels it holds are whatever has been
        // registered by that time.
        var hub = ServicesContainer.GetService<IClientMessageSendChannelHubService>();
        var channel = hub.GetChannel(channelName);
        int i = 0;
        // This retries up to 10 times, sleeping 200 ms times the attempt number (200, 400, ...
        // 2000 ms), so at most 11000 ms in total. The lookup is repeated only while the channel is
        // null; once the channel is found, the loop only waits for its OppositeName to be set
        // elsewhere.
        while (i < 10 && (channel == null || string.IsNullOrEmpty(channel.OppositeName)))
        {
            i++;
            Thread.Sleep(200 * i);
            if (channel == null)
                channel = hub.GetChannel(channelName);
        }

        // The two checks are kept separate so the result says whether the channel was never found
        // or was found without an opposite name.
        if (channel == null)
        {
            return new SendMessageResult(false, "通道(" + channelName + ")不存在");
        }
        if (string.IsNullOrEmpty(channel.OppositeName))
        {
            return new SendMessageResult(false, "通道(" + channelName + ")不可用");
        }
        // The request is wrapped again here in a client-origin entity, so a publish request
        // travels as an entity whose body holds another Base64 entity.
        return await channel.SendAsync(new MessageEntity(message, MessageFromHostType.Client));
    }

    #endregion
}
