/*
 * Handles WebSocket clients on the server side. It keeps a concurrent, singleton-wide map of
 * client send channels keyed by channel name and wraps raw WebSocket connections into such
 * channels. OnReceivedAsync drops messages until ServerApplication is started, sends a receipt on
 * the same channel when asked, and then queues the message or handles it inline. Login checks,
 * client registration and status updates go to IMessageServerAdapterService, which is looked up
 * once in the constructor; each of these has a defined result when no adapter is registered.
 */
using Microsoft.Extensions.DependencyInjection;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.WebSocket
{
/// <summary>
    /// 基于WebSocket连接通讯的处理客户端消息订阅订阅和发布服务端
    /// </summary>

    public class WebSocketServerService : Core.BaseService, IWebSocketServerService
    {
        /// <summary>
        /// Resolved once at construction. The login-related methods below allow it to be null.
        /// </summary>
        private IMessageServerAdapterService _messageServerAdapterService;
        /// <summary>
        ///  消息是否加密
        /// </summary>
        public bool MessageEncypt { get; private set; }
        /// <summary>
        /// 服务器应用程序实例
        /// </summary>
        public IMessageServerApplication ServerApplication { get; private set; }
        /// <summary>
        /// 服务端连接ID
        /// </summary>
        public string ServerId { get; private set; } = "";

        /// <summary>
        /// scope方式
        /// 请不要为Scoped
        /// </summary>
        public override Core.ServiceLifeScope LifeScope => Core.ServiceLifeScope.Singleton;

        /// <summary>
        /// Returns a snapshot array that is not affected by later adds or removals.
        /// </summary>
        public IMessageSendChannel[] ClientMessageChannels => _clientMessageChannels.Values.ToArray();
        /// <summary>
        /// 心跳时间 单位秒
        /// </summary>
        public int ClientHeartingInterval { get; private set; } = 300;
        /// <summary>
        /// 协议类型
        /// </summary>
        public ChannelProtocolType ProtocolType { get; private set; } = ChannelProtocolType.WebSocket;

        /// <summary>
        /// Keyed by ChannelName. With TryAdd, the first channel stored under a name keeps it.
        /// </summary>
        private ConcurrentDictionary<string, IMessageSendChannel> _clientMessageChannels = new ConcurrentDictionary<string, IMessageSendChannel>();

        /// <summary>
        /// 指示是否立刻处理消息还是放入队列延后处理，默认 true,放入队列延后处理
        /// </summary>
        public bool UseQueun { get; private set; } = true;

        /// <summary>
        /// serverApp must not be null. serverId is stamped on each channel the socket overload of
        /// AddClientMessageChannel creates.
        /// </summary>
        public WebSocketServerService(string serverId,
            IMessageServerApplication serverApp,
            bool messageEncrypt, bool useQueue = true) : base(false)
        {
            if (serverApp == null)
            {
                throw new ArgumentNullException("serverApp");
            }
            this.ServerApplication = serverApp;
            this.ServerId = serverId;
            _messageServerAdapterService = this.GetService<IMessageServerAdapterService>();
            this.MessageEncypt = messageEncrypt;

            UseQueun = useQueue;
        }


        /// <summary>
        /// 当收到信息时发生
        /// </summary>
        /// <param name="_msg"></param>
        public async Task OnReceivedAsync(IMessageSendChannel replayChannel, MessageEntity _msg)
        {
            // Messages received before the server application starts are dropped with no receipt
            // and no log entry.
            if (!ServerApplication.IsStarted)
            {
                return;
            }

            // The adapter is notified before any receipt or handling, with the channel's protocol
            // and client application.
            await _messageServerAdapterService.ReceivedMessageAsync(_msg, replayChannel.ProtocolType, replayChannel.ToApplication);

            IMessageHandlersFactory msgHandlerFactory = ServicesContainer.GetService<IMessageHandlersFactory>();

            #region 回执消息
            // A receipt is returned only when requested and only when the incoming message is not
            // already a client receipt, so the two sides do not keep answering each other.
            if (_msg.Receipt && _msg.ContentType != typeof(MessageReceiptedFromClientMessage).FullName)
            {
                //格式化为回执消息实体
                MessageEntity receiptedResponseMessage = CreateMessageReceiptedMessage(_msg);
                await replayChannel.SendAsync(receiptedResponseMessage);

                //记录日志
                await _messageServerAdapterService.LogSetReceiptedSendAsync(_msg);
            }
            #endregion

            // Queueing leaves handling to whatever drains the factory (HandleMessageAllAsync), and
            // only the queuing is logged. Otherwise the message is handled now and its result
            // logged before returning.
            if (UseQueun)
            {
                //将receive的消息存入队列
                msgHandlerFactory.PutMessageToQueue(ServerApplication, _msg, replayChannel);

                //记录日志
                await _messageServerAdapterService.LogMessageToQueueAsync(_msg);
            }
            else
            {
                //处理消息
                IMessageHandleResult rs = await msgHandlerFactory.HandleMessageAsync(ServerApplication, _msg, replayChannel);

                //记录日志
                await _messageServerAdapterService.LogHandledResultAsync(_msg, rs);
            }
        }

        /// <summary>
        /// Both id fields hold the original MessageId. From is flipped: a message from Client gets
        /// a receipt marked Server, anything else gets Client.
        /// </summary>
        private MessageEntity CreateMessageReceiptedMessage(IMessageEntity entity)
        {
            return new MessageEntity(new MessageReceiptedFromServerMessage
            {
                MessageId = entity.MessageId,
                ReceivedMessageId = entity.MessageId,
                ReceivedMessageType = entity.ContentType,
                Text = "这是一个来自服务端的消息回执",
                Time = DateTime.Now.ToLongTimeStamp()
            }, entity.From == MessageFromHostType.Client ? MessageFromHostType.Server : MessageFromHostType.Client);
        }

        /// <summary>
        /// TryAdd leaves an existing same-name channel in place, and the new one is silently not
        /// stored.
        /// </summary>
        public void AddClientMessageChannel(IMessageSendChannel sendChannel)
        {
            _clientMessageChannels.TryAdd(sendChannel.ChannelName, sendChannel);
        }

        /// <summary>
        /// Creates a WebSocketServerMessageSendChannel stamped with ServerId. It is returned even
        /// when the name was taken and the map kept the older channel.
        /// </summary>
        public IMessageSendChannel AddClientMessageChannel(string channelName, System.Net.WebSockets.WebSocket socket, IMessageClientApplication toApp, bool encrypt = false)
        {
            var channel = new WebSocketServerMessageSendChannel(ServerId, channelName, socket, toApp, encrypt);
            AddClientMessageChannel(channel);
            return channel;
        }

        /// <summary>
        /// Returns null for a name that is not stored.
        /// </summary>
        public IMessageSendChannel GetClientMessageChannel(string channelName)
        {
            IMessageSendChannel ch = null;
            _clientMessageChannels.TryGetValue(channelName, out ch);
            return ch;
        }

        /// <summary>
        /// The key-and-value removal deletes the entry only if it still holds the channel just
        /// read. Unknown names are ignored.
        /// </summary>
        public void RemoveClientMessageChannel(string channelName)
        {
            IMessageSendChannel ch = null;
            _clientMessageChannels.TryGetValue(channelName, out ch);
            if (ch != null)
            {
                _clientMessageChannels.TryRemove(new System.Collections.Generic.KeyValuePair<string, IMessageSendChannel>(channelName, ch));
            }
        }

        /// <summary>
        /// Builds the reply that pairs the client's channel name with the name the server stored
        /// the channel under.
        /// </summary>
        public IMessage GetClientConnectedMessage(string channelNameInClient, IMessageSendChannel channel)
        {
            return new ClientConnectedMessage
            {
                ChannelNameInClient = channelNameInClient,
                ChannelNameInServer = channel.ChannelName,
                Text = "连接成功"
            };
        }

        public override Core.IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// With no adapter registered, every login is accepted.
        /// </summary>
        public bool CheckClientApplication(IClientLoginMessage message)
        {
            return _messageServerAdapterService == null ||
                _messageServerAdapterService.CheckClientHost(message.ClientId, message.AuthorizationCode, message.HostKey, message.Text);
        }

        /// <summary>
        /// Returns null when no adapter is registered. Otherwise the 300-second
        /// ClientHeartingInterval is passed as the client's heartbeat.
        /// </summary>
        public IMessageClientApplication RegisterClientApplication(IClientLoginMessage message, string fromIp)
        {
            return _messageServerAdapterService?.RegisterClientHost(message.ClientId, message.HostKey, ClientHeartingInterval, message.ClientProgram, fromIp);
        }

        public void UpdateClientApplicationStatus(string clientId, string hostKey, string status)
        {
            // Does nothing when no adapter is registered.
            _messageServerAdapterService?.UpdateClientHostStatus(clientId, hostKey, status);
        }
    }
}
