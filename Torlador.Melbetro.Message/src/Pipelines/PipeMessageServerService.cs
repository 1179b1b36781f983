/*
 * Runs a PipeServer and ties each accepted socket to the server application. For each connection
 * it registers a send channel in a dictionary keyed by channel name. It then runs that
 * connection's read loop and removes the channel once reading ends. Each received message is
 * recorded by the adapter service if one exists and answered with a receipt when asked. It is then
 * either queued or handled at once by the server application. Client checks and registration are
 * forwarded to the adapter service, with a fixed answer when there is none.
 */
using Torlador.Melbetro;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Message;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Pipelines
{
    class PipeMessageServerService : BaseService, IPipeServerService
    {
        PipeServer _pipeServer;
        /// <summary>
        /// Checked for null before most uses. Without it, login checks pass and registration yields
        /// null.
        /// </summary>
        IMessageServerAdapterService _messageServerAdapterService;

        public string ServerId { get; private set; }

        public bool MessageEncypt { get; private set; }

        public IMessageServerApplication ServerApplication { get; private set; }

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Scoped;
        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        /// <summary>
        /// A snapshot copy, so channels added or removed later do not change an array already
        /// returned.
        /// </summary>
        public IMessageSendChannel[] ClientMessageChannels => _clientMessageChannels.Values.ToArray();

        public bool UseQueun => _useQueue;

        public int ClientHeartingInterval { get; private set; } = 300;

        public ChannelProtocolType ProtocolType { get; private set; } = ChannelProtocolType.Pipeline;

        /// <summary>
        /// Keyed by channel name, which for accepted sockets is the socket handle number PipeServer
        /// assigns.
        /// </summary>
        ConcurrentDictionary<string, IMessageSendChannel> _clientMessageChannels = new ConcurrentDictionary<string, IMessageSendChannel>();

        /// <summary>
        /// True unless the constructor is told otherwise, and fixed after construction.
        /// </summary>
        bool _useQueue = true;

        public PipeMessageServerService(string serverId, IMessageServerApplication serverApp, IMessageServerAdapterService adapterService,
            string host, int port, bool messageEncrypt, bool useQueue = true)
            : base(false)
        {
            ServerApplication = serverApp;
            ServerId = serverId;
            _pipeServer = new PipeServer(serverId, host, port, ex =>
            {
                Console.WriteLine("PipeServerService occured Exception:" + ex.ToString());
            });
            _messageServerAdapterService = adapterService;
            MessageEncypt = messageEncrypt;
            _useQueue = useQueue;
        }

        /// <summary>
        /// The callback runs on PipeServer's accept loop. The channel is added before the first
        /// await, so it is registered before the connected message goes out. Because the callback
        /// is async, the loop moves on to the next accept while this connection is read.
        /// </summary>
        public async Task StartAsync()
        {
            await _pipeServer.StartListenAsync(async channel =>
            {
                AddClientMessageChannel(channel);
                // This await ends only when the connection's read loop finishes.
                await _pipeServer.StartReceiveAsync(channel, async _msg =>
                {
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
            }, MessageEncypt);
        }



        /// <summary>
        /// Mirrors the client's receipt, with a server receipt body, both ids set to the original
        /// id and the direction flipped.
        /// </summary>
        private MessageEntity CreateMessageReceiptedMessage(IMessageEntity entity)

        {
            return new MessageEntity(
                    new MessageReceiptedFromServerMessage
                    {
                        MessageId = entity.MessageId,
                        ReceivedMessageId = entity.MessageId,
                        ReceivedMessageType = entity.ContentType,
                        Text = "这是一个来自服务端的消息回执",
                         Time = DateTime.Now.ToLongTimeStamp()
                    },
                    entity.From == MessageFromHostType.Client ? MessageFromHostType.Server : MessageFromHostType.Client);
        }

        /// <summary>
        /// TryAdd keeps the first channel under a name, so a second one with the same name is not
        /// stored.
        /// </summary>
        public void AddClientMessageChannel(IMessageSendChannel sendChannel)
        {
            _clientMessageChannels.TryAdd(sendChannel.ChannelName, sendChannel);
        }

        public IMessageSendChannel AddClientMessageChannel(string channelName, Socket socket, IMessageClientApplication toApp, bool encrypt = false)
        {
            var channel = new PipeServerMessageSendChannel(ServerId, channelName, socket, toApp, encrypt);
            AddClientMessageChannel(channel);
            return channel;
        }

        public IMessageSendChannel? GetClientMessageChannel(string channelName)
        {
            _clientMessageChannels.TryGetValue(channelName, out var channel);
            return channel;
        }

        /// <summary>
        /// Removes only the exact pair looked up, so a channel added under the same name in between
        /// is left alone.
        /// </summary>
        public void RemoveClientMessageChannel(string channelName)
        {
            _clientMessageChannels.TryGetValue(channelName, out var channel);
            if (channel != null)
            {
                _clientMessageChannels.TryRemove(new KeyValuePair<string, IMessageSendChannel>(channelName, channel));
            }
        }

        public void UpdateClientApplicationStatus(string clientId, string hostKey, string status)
        {
            _messageServerAdapterService.UpdateClientHostStatus(null, clientId, hostKey, status);
        }

        public IMessage GetClientConnectedMessage(string channelNameInClient, IMessageSendChannel channel)
        {
            return new ClientConnectedMessage
            {
                ChannelNameInClient = channelNameInClient,
                ChannelNameInServer = channel.ChannelName,
                Text = "连接成功"
            };
        }

        /// <summary>
        /// With no adapter service, every login passes.
        /// </summary>
        public bool CheckClientApplication(IClientLoginMessage message)
        {
            return _messageServerAdapterService == null
                || _messageServerAdapterService.CheckClientHost(null, message.HostKey, message.AuthorizationCode, message.Text);
        }

        /// <summary>
        /// Returns null when there is no adapter service.
        /// </summary>
        public IMessageClientApplication? RegisterClientApplication(IClientLoginMessage message, string fromIp)
        {
            return _messageServerAdapterService?.RegisterClientHost(null, message.HostKey, message.AuthorizationCode,
                ClientHeartingInterval, message.ClientProgram, fromIp);
        }

        /// <summary>
        /// Messages that arrive before the server application has started are dropped without a
        /// receipt.
        /// </summary>
        public async Task OnReceivedAsync(IMessageSendChannel replayChannel, MessageEntity _msg)
        {
            if (!ServerApplication.IsStarted)
                return;

            // The cast needs the channel's ToApplication to be a client application, as it is for
            // channels PipeServer creates.
            if (_messageServerAdapterService != null)
                await _messageServerAdapterService.ReceivedMessageAsync(null, _msg, replayChannel.ProtocolType,
                    (IMessageClientApplication)replayChannel.ToApplication!);

            // A client receipt gets no receipt in return, matching the client's rule for server
            // receipts.
            if (_msg.Receipt && _msg.ContentType != typeof(MessageReceiptedFromClientMessage).FullName)
            {
                var msgReceived = CreateMessageReceiptedMessage(_msg);
                await replayChannel.SendAsync(msgReceived);
                if (_messageServerAdapterService != null)
                    await _messageServerAdapterService.LogSetReceiptedSendAsync(null, _msg);
            }
            // Queued messages are handled later with this channel for replies. Otherwise the
            // handling result is awaited and logged.
            if (UseQueun)
            {
                ServerApp.Instance.PutMessageToQueue(ServerApplication, _msg, replayChannel);
                if (_messageServerAdapterService != null)
                    await _messageServerAdapterService.LogMessageToQueueAsync(null, _msg);
            }
            else
            {
                var result = await ServerApp.Instance.HandleMessageAsync(ServerApplication, _msg, replayChannel);
                if (_messageServerAdapterService != null)
                    await _messageServerAdapterService.LogHandledResultAsync(null, _msg, result);
            }
        }

    }
}
