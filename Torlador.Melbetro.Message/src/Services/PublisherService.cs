/*
 * Sends a publish request for a message over a client channel that is looked up by name in the hub
 * service.
 */
using Torlador.Melbetro.Message.MessageEvent;
using System;
using System.Security;

namespace Torlador.Melbetro.Message.Services;

class PublisherService : BaseService,IPublisherService
{
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

    public PublisherService():base(false)
    {

    }

    public void SubmitPublishMessageRequest<T>(string channelName,T message) where T : MessageBase
    {
        var hubService = ServicesContainer.GetService<IClientMessageSendChannelHubService>();

        var messageChannel = hubService.GetChannel(channelName);

        // An unknown channel name makes the call do nothing, with no error.
        if (messageChannel != null)
        {
            var messageRequest = new ClientPublishMessageRequestMessage()
            {
                MessageEntity = new MessageEntity(message, MessageFromHostType.Client),
                MessageType = typeof(T).FullName,
                Receipt=true
            };

            // Not awaited, so the method returns before the send finishes and the send result is
            // dropped.
            messageChannel.SendAsync(messageRequest);
        }


    }


}
