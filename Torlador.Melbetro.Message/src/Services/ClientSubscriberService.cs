/*
 * Sends subscription registrations from a client host to the server. SubscriberRegister checks the
 * message type's schema attribute, then waits until the named channel from the channel hub is
 * found and has an opposite name. It then sends a subscribe message carrying this host's key, the
 * handler type, the message type's full name, the channel's opposite name and the description.
 */
using System.Collections.Concurrent;
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message.Services;
using Exception = System.Exception;

internal class ClientSubscriberService : BaseService, IClientSubscriberService
{
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
    public string HostKey { get; private set; }

    public ClientSubscriberService(string hostKey) : base(false)
    {
        HostKey = hostKey;
    }

    /// <summary>
    /// 订阅
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="handlerType"></param>
    /// <param name="messageType"></param>
    /// <param name="description"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public async Task<SendMessageResult> SubscriberRegister(string channelName, Type handlerType, Type messageType, string description)
    {
        // The subscribed message type must carry MessageSchemaBoundAttribute; the server subscribes the
        // handler to its full type name, the ContentType it routes published entities by.
        var schema = MessageEntity.GetMessageSchemaBound(messageType);
        // Unlike channel problems, which come back as a failed result, a missing attribute throws.
        if (schema == null)
        {
            throw new Exception("消息" + messageType.FullName + "，没有设置MessageSchemaBoundAttribute特性");
        }
        var hub = ServicesContainer.GetService<IClientMessageSendChannelHubService>();
        var channel = hub.GetChannel(channelName);
        int i = 0;
        // This is the same wait as on the publishing side: up to 10 attempts with sleeps of 200 ms
        // times the attempt number, at most 11000 ms in total. The channel is fetched again only
        // while it is still null.
        while (i < 10 && (channel == null || string.IsNullOrEmpty(channel.OppositeName)))
        {
            i++;
            Thread.Sleep(200 * i);
            if (channel == null)
                channel = hub.GetChannel(channelName);
        }

        if (channel != null && !string.IsNullOrEmpty(channel.OppositeName))
        {
            // The channel's OppositeName goes into the subscription itself, so the wait above must
            // have seen it set before this point.
            return await channel.SendAsync(new ClientSubscribeMessageMessage(HostKey, handlerType, messageType.FullName!, channel.OppositeName, description));
        }
        else
        {
            return new SendMessageResult(false, channelName + "通道不存在或不可用");
        }
    }

    /// <summary>
    /// 取消订阅消息
    /// </summary>
    /// <typeparam name="TMessage"></typeparam>
    /// <param name="channelName"></param>
    /// <returns></returns>
    public Task<SendMessageResult> Unsubscribe<TMessage>(string channelName, string desc) where TMessage : SubscribeMessage
    {
        return Task.Run(() => new SendMessageResult(false, "暂未实现"));
    }

    /// <summary>
    /// Delegates to MessageEntity, so callers get the same body encoding that the entities
    /// themselves use.
    /// </summary>
    public string GetMessageBodyString(IMessage body, BodyFormatType bodyFormat = BodyFormatType.Json)
    {
        return MessageEntity.GetMessageBodyString(body, bodyFormat);
    }
}
