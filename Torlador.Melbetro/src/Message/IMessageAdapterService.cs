/*
 * Service contract for messaging: looking up message content by key, listing subscribers,
 * disabling a subscriber, submitting subscription data, and logging publish outcomes per host.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message;

public interface IMessageAdapterService : IService
{
    IMessageContent GetMessageContent(string messageKey);
    ISubscriber[] GetSubscribers(IMessageContent content);
    ISubscriber[] GetAllSubscribers();
    void SetSubscriberDisabled(ISubscriber subscriber);
    void SubmitSubscribeMessageData(string messageType, ChannelProtocolType type, string channelName, string hostKey, string description);
    void AddPublishLog(IMessageContent content, long hostId, bool success, string msg);

}
