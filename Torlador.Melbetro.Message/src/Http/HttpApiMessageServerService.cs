/*
 * Server side of the HTTP API transport. It keeps the send channels of connected clients, keyed by
 * channel name, and processes each message a client posts. OnReceivedAsync drops messages while
 * the server application is not started and reports each message to the optional adapter service.
 * It then sends a server receipt when one is requested, and either queues the message or handles
 * it at once, logging through the adapter. Client-host checks and registration are also delegated
 * to the adapter. With no adapter, every login passes the check, registration returns null and
 * status updates do nothing.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using System.Collections.Concurrent;

namespace Torlador.Melbetro.Message.Http
{
    internal class HttpApiMessageServerService : BaseService, IMessageServerService, IHttpApiServerService
    {
        /// <summary>
        /// Every use of this field is guarded by a null check or the null-conditional operator.
        /// </summary>
        private IMessageServerAdapterService _messageServerAdapterService;
        /// <summary>
        /// Defaults to true; the constructor's useQueue argument overrides it.
        /// </summary>
        public bool UseQueun { get; private set; } = true;
        public bool MessageEncypt { get; private set; }
        public IMessageServerApplication ServerApplication { get; private set; }
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Transient;
        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
        /// <summary>
        /// Returns a snapshot array, so later additions or removals do not change an array already
        /// handed out.
        /// </summary>
        public IMessageSendChannel[] ClientMessageChannels
        {
            get => _clientMessageChannels.Values.ToArray();
        }

        /// <summary>
        /// Fixed at 300 seconds here and passed to the adapter when a client host is registered.
        /// </summary>
        public int ClientHeartingInterval { get; private set; } = 300;
        public string ServerId { get; private set; } = "";
        public ChannelProtocolType ProtocolType { get; private set; } = ChannelProtocolType.HttpApi;
        /// <summary>
        /// Keys are client channel names; each name maps to one channel, and a new channel with the
        /// same name replaces the old one.
        /// </summary>
        private ConcurrentDictionary<string, IMessageSendChannel> _clientMessageChannels = new ConcurrentDictionary<string, IMessageSendChannel>();

        public HttpApiMessageServerService(string serverId, IMessageServerApplication serverApp, IMessageServerAdapterService adapterService
            , bool messageEncrypt, bool useQueue = true)
            : base(false)
        {
            // Only serverApp is required; serverId may be empty.
            if (serverApp == null)
                throw new ArgumentNullException(nameof(serverApp));
            this.ServerApplication = serverApp;
            this.ServerId = serverId;
            // adapterService may be null; the host-check methods and OnReceivedAsync then skip it.
            _messageServerAdapterService = adapterService;
            this.MessageEncypt = messageEncrypt;
            this.UseQueun = useQueue;
        }

        public async Task OnReceivedAsync(IMessageSendChannel replayChannel, MessageEntity _msg)
        {
            // Messages arriving before the server application starts are dropped, with no receipt
            // and no log entry.
            if (!ServerApplication.IsStarted)
                return;
            // The reply channel's ToApplication is cast to IMessageClientApplication for the
            // adapter, so it is expected to be a client application.
            if (_messageServerAdapterService != null)
                await _messageServerAdapterService.ReceivedMessageAsync(null, _msg, replayChannel.ProtocolType,
                 (IMessageClientApplication)replayChannel.ToApplication);

            //服务端默认是自动回执;
            if (_msg.Receipt && _msg.ContentType != typeof(MessageReceiptedFromClientMessage).FullName)
            {
                // Messages that are themselves client receipts get no receipt, which keeps
                // receipts from answering receipts. The receipt goes back on the same channel the
                // message came from.
                var receiptMessage = CreateMessageReceiptedMessage(_msg);
                await replayChannel.SendAsync(receiptMessage);
                //日志：设置消息回执状态
                if (_messageServerAdapterService != null)
                    await _messageServerAdapterService.LogSetReceiptedSendAsync(null, _msg);
            }

            if (UseQueun)
            {
                // The reply channel is queued with the message and the server application.
                ServerApp.Instance.PutMessageToQueue(ServerApplication, _msg, replayChannel);
                if (_messageServerAdapterService != null)
                    await _messageServerAdapterService.LogMessageToQueueAsync(null, _msg);
            }
            else
            {
                //不需要排队：即收到消息马上处理
                var rs = await ServerApp.Instance.HandleMessageAsync(ServerApplication, _msg, replayChannel);
                // The handling result is only logged; this method returns nothing, so a failure
                // does not reach the client.
                if (_messageServerAdapterService != null)
                    await _messageServerAdapterService.LogHandledResultAsync(null, _msg, rs);
            }
        }
        private MessageEntity CreateMessageReceiptedMessage(IMessageEntity entity)
        {
            var body = new MessageReceiptedFromServerMessage()
            {
                MessageId = entity.MessageId,
                ReceivedMessageId = entity.MessageId,
                ReceivedMessageType = entity.ContentType,
                Text = "这是一个来自服务端的消息回执",
                Time = DateTime.Now.ToLongTimeStamp()
            };
            // Always Server-origin, unlike the client's version, which picks the origin from the
            // incoming message.
            var receiptMessage = new MessageEntity(body, MessageFromHostType.Server, BodyFormatType.Json);
            return receiptMessage;
        }
        /// <summary>
        /// 添加客户端消息通道(若已存在，则更新)
        /// </summary>
        /// <param name="sendChannel"></param>
        public void AddClientMessageChannel(IMessageSendChannel sendChannel)
        {
            // A null or empty name throws, with ChannelName as the parameter name.
            if (string.IsNullOrEmpty(sendChannel.ChannelName))
                throw new ArgumentNullException(nameof(sendChannel.ChannelName));

            // Replace-or-add, so registering a channel name a second time swaps in the new
            // channel.
            if (_clientMessageChannels.ContainsKey(sendChannel.ChannelName))
                _clientMessageChannels[sendChannel.ChannelName] = sendChannel;
            else
                _clientMessageChannels.TryAdd(sendChannel.ChannelName, sendChannel);
        }
        public IMessageSendChannel AddClientMessageChannel(string channelName, HttpApiVirtualSocket socket
             , IMessageClientApplication toApp, bool encrypt = false)
        {
            // The new channel carries this server's id; a channel already stored under the same
            // name is replaced.
            var channel = new HttpApiServerMessageSendChannel(this.ServerId, channelName, socket, toApp, encrypt);
            this.AddClientMessageChannel(channel);
            return channel;
        }

        /// <summary>
        /// 获取客户端连接成功后返回的消息
        /// </summary>
        /// <returns></returns>
        public IMessage GetClientConnectedMessage(string channelName, IMessageSendChannel sendChannel)
        {
            // Pairs the client's own channel name with the server-side channel name, so the reply
            // tells the client both.
            var body = new ClientConnectedMessage()
            {
                ChannelNameInClient = channelName,
                ChannelNameInServer = sendChannel.ChannelName,
                Text = "连接成功"
            };
            return body;
        }

        /// <summary>
        /// 通过通道名称获取Client消息通道
        /// </summary>
        /// <param name="channelName"></param>
        /// <returns></returns>
        public IMessageSendChannel GetClientMessageChannel(string channelName)
        {
            IMessageSendChannel channel = null;
            // Returns null when no channel has that name.
            _clientMessageChannels.TryGetValue(channelName, out channel);
            return channel;
        }

        /// <summary>
        /// 移除客户端消息通道
        /// </summary>
        /// <param name="channelName"></param>
        public void RemoveClientMessageChannel(string channelName)
        {
            IMessageSendChannel channel = null;
            _clientMessageChannels.TryGetValue(channelName, out channel);
            // Removal is by key and value together, so if another thread replaced the channel
            // after the lookup, the newer channel stays in place.
            if (channel != null)
                _clientMessageChannels.TryRemove(new KeyValuePair<string, IMessageSendChannel>(channelName, channel));
        }

        public bool CheckClientApplication(IClientLoginMessage message)
        {
            // Without an adapter every client passes; otherwise the adapter decides from the host
            // key, authorization code and text.
            return _messageServerAdapterService == null || _messageServerAdapterService.CheckClientHost(null, message.HostKey, message.AuthorizationCode, message.Text);
        }

        public IMessageClientApplication RegisterClientApplication(IClientLoginMessage message, string fromIp)
        {
            // Returns null when there is no adapter; otherwise the login data, the heartbeat
            // interval and the caller's IP go to the adapter.
            return _messageServerAdapterService?.RegisterClientHost(null, message.HostKey, message.AuthorizationCode
                , this.ClientHeartingInterval, message.ClientProgram, fromIp);
        }
        public void UpdateClientApplicationStatus(string clientId, string hostKey, string status)
        {
            // Does nothing when there is no adapter.
            _messageServerAdapterService?.UpdateClientHostStatus(null, clientId, hostKey, status);
        }
    }
}
