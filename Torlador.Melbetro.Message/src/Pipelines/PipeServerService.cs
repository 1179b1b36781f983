/*
 * Runs the pipe-based server. StartAsync listens through a PipeServer, registers each accepted
 * connection as a client send channel, feeds its messages to OnReceivedAsync and drops the channel
 * when its receive loop ends. OnReceivedAsync ignores messages until ServerApplication is started,
 * answers receipt requests on the same channel, then queues the message or handles it inline
 * depending on UseQueun. Login checks, registration and status updates go to
 * IMessageServerAdapterService, looked up once at construction. Channels live in a concurrent map
 * keyed by name and shared by all connections of this singleton.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using System;
using System.Collections.Concurrent;
using System.IO.Pipelines;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Pipelines
{
/// <summary>
    /// 基于Pipe连接通讯的处理客户端消息订阅订阅和发布服务端
    /// </summary>

    public class PipeServerService : Core.BaseService, IPipeServerService
    {
        /// <summary>
        /// Built in the constructor from the given id, host and port. Errors it reports are written
        /// to the console.
        /// </summary>
        private PipeServer _pipeServer;
        private IMessageServerAdapterService _messageServerAdapterService;

        /// <summary>
        /// Reads the first id of the server application, not the serverId constructor argument,
        /// which goes only to the PipeServer. This fails if ServerIds has no entry.
        /// </summary>
        public string ServerId => this.ServerApplication.ServerIds[0];

        /// <summary>
        ///  消息是否加密
        /// </summary>
        public bool MessageEncypt { get; private set; }

        /// <summary>
        /// 服务器应用程序实例
        /// </summary>
        public IMessageServerApplication ServerApplication { get; private set; }

        /// <summary>
        /// scope方式
        /// 请不要为Scoped
        /// </summary>
        public override Core.ServiceLifeScope LifeScope => Core.ServiceLifeScope.Singleton;

        /// <summary>
        /// Returns a snapshot array, so it does not change when connections come and go afterwards.
        /// </summary>
        public IMessageSendChannel[] ClientMessageChannels => _clientMessageChannels.Values.ToArray();
        /// <summary>
        /// 心跳时间 单位秒
        /// </summary>
        public int ClientHeartingInterval { get; private set; } = 300;
        /// <summary>
        /// 协议类型
        /// </summary>
        public ChannelProtocolType ProtocolType { get; private set; } = ChannelProtocolType.Pipe;

        /// <summary>
        /// Keyed by ChannelName. Here the first channel stored under a name keeps it.
        /// </summary>
        private ConcurrentDictionary<string, IMessageSendChannel> _clientMessageChannels = new ConcurrentDictionary<string, IMessageSendChannel>();

        /// <summary>
        /// 指示是否立刻处理消息还是放入队列延后处理，默认 true
        /// </summary>
        public bool UseQueun => _useQueue;

        /// <summary>
        /// Backs UseQueun. True means messages are queued for the handler worker instead of handled
        /// inline.
        /// </summary>
        private bool _useQueue = true;

        /// <summary>
        /// Only stores settings and builds the PipeServer. Nothing listens until StartAsync is
        /// called.
        /// </summary>
        public PipeServerService(string serverId,
            IMessageServerApplication serverApp, 
            string host,
            int port,
            bool messageEncrypt, bool useQueue = true): base(false)
        {
            this.ServerApplication = serverApp;
            _pipeServer = new PipeServer(serverId, host, port, (ex)=> { Console.WriteLine("PipeServerService occured Exception:" + ex.ToString()); });

            _messageServerAdapterService = this.GetService<IMessageServerAdapterService>();

            this.MessageEncypt = messageEncrypt;
            _useQueue = useQueue;
        }

        public async Task StartAsync()
        {
            // The callback runs once for each accepted channel. MessageEncypt is handed to the
            // listener for that channel's traffic.
            await _pipeServer.StartListenAsync(async (channel)=> {

                // The channel is registered before receiving starts, so lookups by name can find
                // it while its messages arrive.
                AddClientMessageChannel(channel);

                // StartReceiveAsync is awaited, so the removal after it runs only once this
                // channel's receiving has ended.
                await _pipeServer.StartReceiveAsync(channel, async (_msg) =>
                {
                    // Each message is handled in its own try, so a message that throws is logged
                    // and does not end the channel's receive loop.
                    try
                    {
                        await OnReceivedAsync(channel, _msg);
                    }
                    catch (System.Exception ex)
                    {
                        Console.WriteLine("PipeServerService occured Exception:" + ex.ToString());
                    }
                });
                // the client has gone: its channel goes too
                _clientMessageChannels.TryRemove(new KeyValuePair<string, IMessageSendChannel>(channel.ChannelName, channel));
            }, this.MessageEncypt);
        }

        /// <summary>
        /// The sender side is flipped. A message from Client gets a receipt marked Server, and any
        /// other From value gets Client. Both id fields hold the original MessageId.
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
        /// TryAdd keeps an existing channel with the same name. A later duplicate is not stored and
        /// cannot be found by name.
        /// </summary>
        public void AddClientMessageChannel(IMessageSendChannel sendChannel)
        {
            _clientMessageChannels.TryAdd(sendChannel.ChannelName, sendChannel);
        }

        /// <summary>
        /// Returns the new channel even when its name was already taken and the map kept the older
        /// one.
        /// </summary>
        public IMessageSendChannel AddClientMessageChannel(string channelName, Socket socket, IMessageClientApplication toApp, bool encrypt = false)
        {
            var channel = new PipeServerMessageSendChannel(ServerId, channelName, socket, toApp, encrypt);
            AddClientMessageChannel(channel);
            return channel;
        }

        /// <summary>
        /// Returns null when no channel has that name.
        /// </summary>
        public IMessageSendChannel GetClientMessageChannel(string channelName)
        {
            IMessageSendChannel ch = null;
            _clientMessageChannels.TryGetValue(channelName, out ch);
            return ch;
        }

        /// <summary>
        /// Removes the entry only if it still holds the channel just read, so a channel stored
        /// under the name in between stays. Unknown names are ignored.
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
        /// 更新客户端应用程序状态
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="hostKey"></param>
        /// <param name="status"></param>
        public void UpdateClientApplicationStatus(string clientId, string hostKey, string status)
        {
            // The adapter records the given status for the client identified by clientId and
            // hostKey.
            _messageServerAdapterService.UpdateClientHostStatus(clientId, hostKey, status);
        }

        /// <summary>
        /// Builds the reply that pairs the client's own channel name with the name this server
        /// stored the channel under.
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

        public bool CheckClientApplication(IClientLoginMessage message)
        {
            // With no adapter registered, every login passes this check.
            return _messageServerAdapterService == null ||
                _messageServerAdapterService.CheckClientHost(message.ClientId, message.AuthorizationCode, message.HostKey, message.Text);
        }

        public IMessageClientApplication RegisterClientApplication(IClientLoginMessage message, string fromIp)
        {
            // Returns null when no adapter is registered. Otherwise the 300-second
            // ClientHeartingInterval is passed as the client's heartbeat.
            return _messageServerAdapterService?.RegisterClientHost(message.ClientId, message.HostKey, ClientHeartingInterval, message.ClientProgram, fromIp);
        }

        /// <summary>
        /// 当收到信息时发生
        /// </summary>
        /// <param name="_msg"></param>
        public async Task OnReceivedAsync(IMessageSendChannel replayChannel, MessageEntity _msg)
        {
            // Messages that arrive before the server application starts are dropped with no
            // receipt and no log entry.
            if (!ServerApplication.IsStarted)
            {
                return;
            }

            // The adapter is told about the message first, with the channel's protocol and client
            // application.
            await _messageServerAdapterService.ReceivedMessageAsync(_msg, replayChannel.ProtocolType, replayChannel.ToApplication);

            // A receipt is sent only when requested, and never in reply to a client's own receipt,
            // so receipts do not bounce back and forth.
            if (_msg.Receipt && _msg.ContentType != typeof(MessageReceiptedFromClientMessage).FullName)
            {
                //格式化为回执
                MessageEntity receiptedResponseMessage = CreateMessageReceiptedMessage(_msg);
                await replayChannel.SendAsync(receiptedResponseMessage);

                await _messageServerAdapterService.LogSetReceiptedSendAsync(_msg);
            }
            IMessageHandlersFactory msgHandlerFactory = ServicesContainer.GetService<IMessageHandlersFactory>();
            // The receipt has already been sent at this point, so the sender gets it even if
            // handling later fails. Queued messages wait for HandleMessageAllAsync. Inline
            // handling is finished and logged before this method returns.
            if (UseQueun)
            {
                //将receive的消息存入队列
                msgHandlerFactory.PutMessageToQueue(ServerApplication, _msg, replayChannel);

                await _messageServerAdapterService.LogMessageToQueueAsync(_msg);
            }
            else
            {
                //处理消息
                IMessageHandleResult rs = await msgHandlerFactory.HandleMessageAsync(ServerApplication, _msg, replayChannel);
                await _messageServerAdapterService.LogHandledResultAsync(_msg, rs);
            }
        }

        public override Core.IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
