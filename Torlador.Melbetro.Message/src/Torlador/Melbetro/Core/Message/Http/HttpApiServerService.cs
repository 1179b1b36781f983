/*
 * Keeps the server's registry of per-client send channels, keyed by channel name, and handles
 * messages that arrive from clients. Incoming messages are ignored until StartAsync has run. After
 * that, a receipt is sent back when one is asked for, and the message is either queued or handled
 * at once by the message handler factory. Publishing sends one entity to every registered channel
 * in turn. Client login checks, registration and status updates go to the optional login service.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Message;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Core.Message.Http;

public class HttpApiServerService : BaseService, IHttpApiServerService
{
    private ConcurrentDictionary<string, IMessageSendChannel> _clientMessageChannels = new ConcurrentDictionary<string, IMessageSendChannel>();

    private IMessageClientLoginService _clientLoginService;

    /// <summary>
    /// Set only by StartAsync; until then OnReceivedAsync drops every message.
    /// </summary>
    private bool _isStarted = false;

    /// <summary>
    /// In OnReceivedAsync, chooses between queueing messages with the handler factory and awaiting
    /// their handling inline.
    /// </summary>
    private bool _useQueue = true;

    public string Key => ServerApplication.Key;

    public bool MessageEncypt { get; private set; }

    public IMessageServerApplication ServerApplication { get; private set; }

    public override ServiceLifeScope LifeScope => ServiceLifeScope.Single;

    public IMessageSendChannel[] ClientMessageChannels => _clientMessageChannels.Values.ToArray();

    public bool UseQueun => _useQueue;

    public HttpApiServerService(IMessageServerApplication serverApp, IMessageClientLoginService clientLoginService, bool messageEncrypt, bool useQueue = true) : base(false)
    {
        ServerApplication = serverApp;
        _clientLoginService = clientLoginService;
        MessageEncypt = messageEncrypt;
        _useQueue = useQueue;
    }

    public async Task StartAsync()
    {
        await Task.Run(() =>
        {
            _isStarted = true;
        });
    }

    public async Task OnReceivedAsync(IMessageSendChannel replayChannel, MessageEntity _msg)
    {
        if(!_isStarted)
        {
            return;
        }
        var msgHandlerFactory = ServicesContainer.GetService<IMessageHandlersFactory>(null);

        // A message that asks for a receipt gets a server receipt before it is handled. Client
        // receipts are excluded, so a receipt is never answered with another receipt.
        if(_msg.Receipt && _msg.ContentType != typeof(MessageReceiptedFromClientMessage).FullName)
        {
            var msgRe = CreateMessageReceiptedMessage(_msg);
            await replayChannel.SendAsync(msgRe);
        }

        if(_useQueue)
        {
            msgHandlerFactory.PutMessageToQueue(ServerApplication, _msg, replayChannel);
        }
        else
        {
            await msgHandlerFactory.HandleMessageAsync(ServerApplication, _msg, replayChannel);
        }
    }

    /// <summary>
    /// The receipt reuses the received message's id as both its own MessageId and its
    /// ReceivedMessageId. It also flips the origin: a client message gets a server-origin receipt,
    /// and anything else gets a client-origin one.
    /// </summary>
    private MessageEntity CreateMessageReceiptedMessage(IMessageEntity entity)
    {
        var msg = new MessageEntity(new MessageReceiptedFromServerMessage()
        {
            MessageId = entity.MessageId,
            ReceivedMessageId = entity.MessageId,
            ReceivedMessageType = entity.ContentType,
            Text = "这是一个来自服务端的消息回执",
            Time = DateTime.Now.ToLongTimeStamp(),
        }, entity.From == MessageFromHostType.Client ? MessageFromHostType.Server : MessageFromHostType.Client, BodyFormatType.Text);
        return msg;
    }

    public void AddClientMessageChannel(IMessageSendChannel sendChannel)
    {
        // TryAdd keeps the first channel registered under a name; adding a duplicate name leaves
        // the existing entry unchanged.
        this._clientMessageChannels.TryAdd(sendChannel.ChannelName, sendChannel);
    }

    /// <summary>
    /// Sends one channel at a time, awaiting each before the next, and returns the results in
    /// enumeration order. With no channels the array is empty. Each result must be a
    /// ServerSendMessageResult, or the cast throws.
    /// </summary>
    public async Task<ServerSendMessageResult[]> PublishMessageAsync(IMessageEntity entity)
    {
        List<ServerSendMessageResult> rs_list = new List<ServerSendMessageResult>();

        var channels = this._clientMessageChannels.Values;
        foreach(IMessageSendChannel chan in channels)
        {
            rs_list.Add((ServerSendMessageResult)await chan.SendAsync(entity));
        }



        return rs_list.ToArray();
    }

    private IMessageSendChannel AddClientMessageChannel(string channelName, HttpApiVirtualSocket socket, IMessageClientApplication toApp, bool encrypt = false)
    {
        var c = new HttpApiServerMessageSendChannel(channelName, socket, toApp, encrypt);
        this.AddClientMessageChannel(c);
        return c;
    }

    public IMessageSendChannel AddClientMessageChannel(string channelName, object socket, IMessageClientApplication toApp, bool encrypt = false)
    {
        // The socket must be an HttpApiVirtualSocket; any other object makes the cast throw
        // InvalidCastException.
        return this.AddClientMessageChannel(channelName, (HttpApiVirtualSocket)socket, toApp, encrypt);
    }

    public IMessage GetClientConnectedMessage(string channelName)
    {
        return new ClientConnectedMessage()
        {
            ChannelNameInServer = channelName,
            Text = "连接成功"
        };
    }

    public IMessageSendChannel GetClientMessageChannel(string channelName)
    {
        IMessageSendChannel re = null;
        _clientMessageChannels.TryGetValue(channelName, out re);
        return re;
    }

    public void RemoveClientMessageChannel(string channelName)
    {
        IMessageSendChannel re = null;
        _clientMessageChannels.TryGetValue(channelName, out re);
        if(re != null)
        {
            // Removing by key and value succeeds only if the name still maps to the channel just
            // read, so a channel put in its place meanwhile stays.
            _clientMessageChannels.TryRemove(new KeyValuePair<string, IMessageSendChannel>(channelName, re));
        }
    }

    public bool CheckClientApplication(IClientLoginMessage message)
    {
        if(_clientLoginService != null)
        {
            return _clientLoginService.CheckClientHost(message.ClientId, message.AuthorizationCode, message.HostKey, message.Text);
        }

        // Without a login service, every client login is accepted.
        return true;
    }

    public IMessageClientApplication RegisterClientApplication(IClientLoginMessage message, string fromIp)
    {
        // Returns null when no login service was given.
        return _clientLoginService?.RegisterClientHost(message.ClientId, message.HostKey, message.Interval, message.ClientProgram, fromIp);
    }


    public void UpdateClientApplicationStatus(string clientId, string hostKey, string status)
    {
        _clientLoginService?.UpdateClientHostStatus(clientId, hostKey, status);
    }
}
