/*
 * Server side of the WebSocket message transport. It keeps the client send channels by channel
 * name. For each received entity it records the entity, sends a receipt when one is asked for, and
 * then either queues the entity on ServerApp.Instance or has it handled there at once, depending
 * on UseQueun. Client login checks, registration and status updates go through the optional
 * adapter service. When that adapter is absent, recording and logging are skipped, every login
 * check passes and registration returns null.
 */
using System.Collections.Concurrent;
using System.Net.WebSockets;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.Message.WebSocket;

internal class WebSocketMessageServerService : BaseService, IWebSocketServerService
{
    public bool MessageEncypt { get; private set; }
    public IMessageServerApplication ServerApplication { get; private set; }
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

    public string ServerId { get; private set; } = "";
    /// <summary>
    /// Heartbeat interval handed to the adapter when a client registers; this class does not fix
    /// its unit.
    /// </summary>
    public int ClientHeartingInterval { get; private set; } = 300;
    public ChannelProtocolType ProtocolType { get; private set; } = ChannelProtocolType.WebSocket;

    public bool UseQueun { get; private set; } = true;

    /// <summary>
    /// Keyed by ChannelName; the concurrent dictionary lets connections add and remove channels
    /// while others read them.
    /// </summary>
    private readonly ConcurrentDictionary<string, IMessageSendChannel> _clientMessageChannels = new();
    private IMessageServerAdapterService? _messageServerAdapterService = null;

    public WebSocketMessageServerService(string serverId, IMessageServerApplication serverApp, IMessageServerAdapterService? adapterService, bool messageEncrypt, bool useQueue = true) : base(false)
    {
        if (serverApp == null)
        {
            throw new ArgumentNullException("serverApp");
        }

        ServerApplication = serverApp;
        ServerId = serverId;
        _messageServerAdapterService = adapterService;
        MessageEncypt = messageEncrypt;
        UseQueun = useQueue;
    }

    public async Task OnReceivedAsync(IMessageSendChannel replayChannel, MessageEntity _msg)
    {
        // Messages that arrive before the server application has started are dropped, with no
        // receipt and no handling.
        if (!ServerApplication.IsStarted) return;

        //记录消息
        if (_messageServerAdapterService != null)
            await _messageServerAdapterService.ReceivedMessageAsync(null, _msg, replayChannel.ProtocolType, (IMessageClientApplication)replayChannel.ToApplication);

        //发送回执
        if (_msg.Receipt && _msg.ContentType != typeof(MessageReceiptedFromClientMessage).FullName)
        {
            // No receipt is sent for a receipt that came from a client, so receipts never trigger
            // further receipts. The receipt goes out before handling, on the channel the message
            // arrived on.
            var message = CreateMessageReceiptedMessage(_msg);
            await replayChannel.SendAsync(message);
            if (_messageServerAdapterService != null)
                await _messageServerAdapterService.LogSetReceiptedSendAsync(null, _msg);
        }

        // Queued messages are handled later by the server's drain; on the direct path the handler
        // is awaited here, so this call waits for the result.
        if (UseQueun)
        {//放入队列
            ServerApp.Instance.PutMessageToQueue(ServerApplication, _msg, replayChannel);
            if (_messageServerAdapterService != null)
                await _messageServerAdapterService.LogMessageToQueueAsync(null, _msg);

        }
        else
        {
            //直接处理
            var rs = await ServerApp.Instance.HandleMessageAsync(ServerApplication, _msg, replayChannel);
            if (_messageServerAdapterService != null)
                await _messageServerAdapterService.LogHandledResultAsync(null, _msg, rs);
        }
    }

    private MessageEntity CreateMessageReceiptedMessage(IMessageEntity entity)
    {
        var reply = new MessageReceiptedFromServerMessage()
        {
            MessageId = entity.MessageId,
            ReceivedMessageId = entity.MessageId,
            ReceivedMessageType = entity.ContentType,
            Text = "这是一个来自服务端的消息回执",
            Time = DateTime.Now.ToLongTimeStamp()
        };
        // The receipt's origin is the opposite of the received message's: a client message gets a
        // server-origin receipt, and anything else gets a client-origin one. MessageId and
        // ReceivedMessageId both carry the original id.
        return new MessageEntity(reply, entity.From == MessageFromHostType.Client ? MessageFromHostType.Server : MessageFromHostType.Client);
    }

    #region 客户端消息调度通道管理
    /// <summary>
    /// 客户端消息调度通道集合
    /// </summary>
    public IMessageSendChannel[] ClientMessageChannels => _clientMessageChannels.Values.ToArray();


    /// <summary>
    /// 添加客户端消息调度通道
    /// </summary>
    /// <param name="sendChannel"></param>
    /// <returns></returns>
    public void AddClientMessageChannel(IMessageSendChannel sendChannel)
    {
        // TryAdd keeps the first channel registered under a name; adding another channel with the
        // same name has no effect.
        _clientMessageChannels.TryAdd(sendChannel.ChannelName, sendChannel);
    }

    /// <summary>
    /// 创建客户端消息调度通道并且添加
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="socket"></param>
    /// <param name="toApp"></param>
    /// <param name="encrypt"></param>
    /// <returns></returns>
    public IMessageSendChannel AddClientMessageChannel(string channelName, System.Net.WebSockets.WebSocket socket, IMessageClientApplication toApp, bool encrypt = false)
    {
        // A channel created here carries this server's id and is registered before it is returned.
        var channel = new WebSocketServerMessageSendChannel(this.ServerId, channelName, socket, toApp, encrypt);
        this.AddClientMessageChannel(channel);
        return channel;
    }

    /// <summary>
    /// 获取客户端消息调度通道
    /// </summary>
    /// <param name="channelName"></param>
    /// <returns></returns>
    public IMessageSendChannel? GetClientMessageChannel(string channelName)
    {
        // Returns null when no channel has that name.
        IMessageSendChannel channel = null;
        _clientMessageChannels.TryGetValue(channelName, out channel);
        return channel;
    }

    /// <summary>
    /// 移除客户端消息调度通道
    /// </summary>
    /// <param name="channelName"></param>
    /// <returns></returns>
    public void RemoveClientMessageChannel(string channelName)
    {
        IMessageSendChannel channel = null;
        _clientMessageChannels.TryGetValue(channelName, out channel);
        if (channel != null)
        {
            // Removes by key and value together, so if the name was rebound to another channel
            // between the read and the remove, the newer channel stays.
            _clientMessageChannels.TryRemove(new KeyValuePair<string, IMessageSendChannel>(channelName, channel));
        }
    }
    #endregion



    public IMessage GetClientConnectedMessage(string channelNameInClient, IMessageSendChannel channel)
    {
        return new ClientConnectedMessage() { ChannelNameInClient = channelNameInClient, ChannelNameInServer = channel.ChannelName, Text = "连接成功" };
    }

    public bool CheckClientApplication(IClientLoginMessage message)
    {
        // Without an adapter, every client login is accepted.
        if (_messageServerAdapterService == null) return true;
        return _messageServerAdapterService.CheckClientHost(null, message.HostKey, message.AuthorizationCode, message.Text);
    }
    public IMessageClientApplication RegisterClientApplication(IClientLoginMessage message, string fromIp)
    {
        // Returns null when there is no adapter; otherwise the adapter gets ClientHeartingInterval
        // (300 by default) and the caller's IP.
        return _messageServerAdapterService?.RegisterClientHost(null, message.HostKey, message.AuthorizationCode, ClientHeartingInterval, message.ClientProgram, fromIp);
    }
    public void UpdateClientApplicationStatus(string clientId, string hostKey, string status)
    {
        _messageServerAdapterService?.UpdateClientHostStatus(null, clientId, hostKey, status);
    }
}
