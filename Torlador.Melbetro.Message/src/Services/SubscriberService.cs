/*
 * Subscribes to a message type by sending a subscribe message over a named client channel, and
 * returns that channel's send result.
 */
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Services;


class SubscriberService : BaseService,ISubscriberService
{
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

    public SubscriberService():base(false)
    {

    }


   
    public async Task<SendMessageResult> Subscribe<T>(string channelName) where T : MessageBase
    {
        //获得可用的发送通道
        var hubService = ServicesContainer.GetService<IClientMessageSendChannelHubService>();



        var messageChannel = hubService.GetChannel(channelName);

        if (messageChannel != null)
        {

            // The message carries the type, taken here from T, and the channel's OppositeName.
            return await messageChannel.SendAsync(new ClientSubscribeMessageMessage(typeof(T), messageChannel.OppositeName));
        }

        // A missing channel gives a failed result whose text is the channel name plus a fixed
        // suffix; no exception is thrown.
        return new SendMessageResult(false, channelName + "通道不存在",null);
    }

    public async Task<SendMessageResult> Subscribe(Type messageType, string channelName)
    {

        //获得可用的发送通道
        var hubService = ServicesContainer.GetService<IClientMessageSendChannelHubService>();

        var messageChannel = hubService.GetChannel(channelName);

        if (messageChannel != null)
        {

            // Same path as the generic overload, with the type supplied at run time.
            return await messageChannel.SendAsync(new ClientSubscribeMessageMessage(messageType, messageChannel.OppositeName));
        }

        return new SendMessageResult(false, channelName + "通道不存在", null);
    }


}
