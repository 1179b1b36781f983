/*
 * Wraps a PipeClient as a client-side channel that both sends and receives. After Connect,
 * LoginAsync sends a login message with the host key and authorization code, which the server uses
 * to map this connection. ReceiveAsync starts the read loop. Each incoming message first gets a
 * receipt when it asks for one. It is then either queued or handled at once by the hosted
 * application, depending on the flag given to ReceiveAsync. Every outgoing message is stamped with
 * OppositeName as its reply channel before PipeClient writes it.
 */
using Torlador.Melbetro;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Message;
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.Pipelines
{
    class PipeClientMessageChannel : BaseService, IClientMessageChannel
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Scoped;
        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public string ChannelName { get; private set; } = "";
        public IMessageServerApplication? ToApplication { get; private set; }

        IMessageApplication? IMessageSendChannel.ToApplication => ToApplication;

        public IMessageClientApplication? FromApplication { get; private set; }
        IMessageApplication? IMessageReceiveChannel.FromApplication => FromApplication;

        /// <summary>
        /// Written into every outgoing message as ReplayChannelName, and stays empty until set from
        /// outside.
        /// </summary>
        public string OppositeName { get; set; } = "";
        public int HeartingInterval { get; set; } = 300;

        public ChannelRoleType RoleType => ChannelRoleType.Both;

        public ChannelProtocolType ProtocolType => ChannelProtocolType.Pipeline;

        string AuthorizationCode { get; set; } = "";
        public PipeClient PipeClient { get; private set; }

        public bool ClientConnected => PipeClient.Connected;

        public object? Socket => PipeClient.Socket;

        /// <summary>
        /// Set by ReceiveAsync and read for every received message; it stays false until then.
        /// </summary>
        bool _useQueue;
        /// <summary>
        /// Builds its own PipeClient aimed at host and port, using the authorization code as the
        /// client id. The local name takes the first internal address, so GetInternalIp must return
        /// at least one.
        /// </summary>
        public PipeClientMessageChannel(string hostKey, string channelName, string authorizationCode, string host, int port) : base(false)
        {
            ChannelName = channelName;
            AuthorizationCode = authorizationCode;
            ToApplication = new MessageServerApplication($"{host}:{port}", host);

            var localIps = SysMonitor.GetInternalIp(true);
            FromApplication = new MessageClientApplication
            {
                HostKey = hostKey,
                AuthorizationCode = authorizationCode,
                Name = $"{localIps[0]}({channelName})"
            };
            PipeClient = new PipeClient(authorizationCode, host, port, ex =>
            {
                Console.WriteLine("PipeClientMessageChannel occured Exception:" + ex.ToString());
            });
        }

        /// <summary>
        /// The given PipeClient must already be connected, because the server name is read from its
        /// socket's remote endpoint.
        /// </summary>
        public PipeClientMessageChannel(string hostKey, string channelName, string authorizationCode, PipeClient pipeClient)
                      : base(false)
        {
            ChannelName = channelName;
            AuthorizationCode = authorizationCode;
            var host = pipeClient.Socket.RemoteEndPoint.ToString();
            ToApplication = new MessageServerApplication(host, host);

            var localIps = SysMonitor.GetInternalIp(true);
            FromApplication = new MessageClientApplication
            {
                HostKey = hostKey,
                AuthorizationCode = authorizationCode,
                Name = $"{localIps[0]}({channelName})"
            };
            PipeClient = pipeClient;
        }


        /// <summary>
        /// Returns at once when already connected. Otherwise it blocks until PipeClient connects,
        /// then passes the status text on to onOpen.
        /// </summary>
        public void Connect( Action<string>? onOpen)
        {
            if (PipeClient.Connected == true)
                return;
            PipeClient.Connect(async msg =>
            {
                if (onOpen != null)
                    onOpen(msg);
            });
        }

        /// <summary>
        /// Must run after Connect, since the send goes to PipeClient.SendMessage, which throws on
        /// an unconnected socket. The server recognises this message type and decrypts the
        /// authorization code to map the client id to its socket.
        /// </summary>
        public async Task LoginAsync()
        {
            ClientLoginMessage loginMsg = new ClientLoginMessage(FromApplication!.HostKey)
            {
                ClientProgram = SysMonitor.GetEntryAssemblyName(),
                AuthorizationCode = AuthorizationCode,
                Text = "客户端发送登录消息"
            };
            var msgEntity = new MessageEntity(MessageFromHostType.Client)
                .SetBody(loginMsg, BodyFormatType.Object);
            await SendAsync(msgEntity);
        }

        /// <summary>
        /// The flag is stored before reading starts, so the first message already sees it. The
        /// handler is async and the read loop does not wait for it, so handling of successive
        /// messages can overlap. Handler errors are written to the console instead of ending the
        /// loop. The task ends when the connection's stream ends.
        /// </summary>
        public async Task ReceiveAsync(bool useQueue)
        {
            _useQueue = useQueue;

            await PipeClient.StartReceiveMessage(async (_msg) =>
            {
                try
                {
                    await OnReceivedAsync(_msg);
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine("PipeClientMessageChannel occured Exception:" + ex.ToString());
                }
            });
        }

        public async Task OnReceivedAsync(IMessageEntity _msg)
        {
            // A server receipt gets no receipt back, which keeps the two sides from trading
            // receipts forever.
            if (_msg.Receipt && _msg.ContentType != typeof(MessageReceiptedFromServerMessage).FullName)
            {
                var msgReceived = CreateMessageReceiptedMessage(_msg);
                await SendAsync(msgReceived);
            }
            if (_useQueue)
            {
                // Queued messages are handled later, and this channel goes with them so that
                // replies use this connection.
                HostedApp.Instance.PutMessageToQueue(FromApplication!, _msg, this);
            }
            else
            {
                var result = await HostedApp.Instance.HandleMessageAsync(FromApplication!, _msg, this);
                if (!result.Success)
                {
                    this.LogError(ResultCodes.MessageHandleFailedInClient, result.Message, result.MessageType);
                }
            }
        }

        /// <summary>
        /// Both MessageId and ReceivedMessageId carry the original id. The direction is flipped: a
        /// message from the server yields a receipt marked as from the client.
        /// </summary>
        private MessageEntity CreateMessageReceiptedMessage(IMessageEntity entity)
        {
            return new MessageEntity(
                    new MessageReceiptedFromClientMessage
                    {
                        MessageId = entity.MessageId,
                        ReceivedMessageId = entity.MessageId,
                        ReceivedMessageType = entity.ContentType,
                        Text = "这是一个来自客户端的消息回执",
                         Time = DateTime.Now.ToLongTimeStamp()
                    },
                    entity.From == MessageFromHostType.Client ? MessageFromHostType.Server : MessageFromHostType.Client);
        }

        /// <summary>
        /// Explicit interface form, wrapping the message the same way as the public overload.
        /// </summary>
        async Task<SendMessageResult> IMessageSendChannel.SendAsync( IMessage message)
        {
            return await SendAsync(new MessageEntity(message, MessageFromHostType.Client));
        }

        public async Task<SendMessageResult> SendAsync(IMessage message)
        {
            return await SendAsync(new MessageEntity(message, MessageFromHostType.Client));
        }

        public async Task<SendMessageResult> SendAsync(IMessageEntity message)
        {
            // Overwrites any reply channel name already set on the message.
            message.ReplayChannelName = OppositeName;
            return await PipeClient.SendMessage(message);
        }
    }
}
