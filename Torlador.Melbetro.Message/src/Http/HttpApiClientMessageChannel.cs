/*
 * Client side of an HTTP API message channel. It sends messages to the server through one virtual
 * socket. Through the connect message it gives the server the endpoint and access token of a
 * second socket on which the server can reach it. The hosted HTTP client calls Connect, then
 * LoginAsync, then ReceiveAsync. OnReceivedAsync takes an incoming message, sends a receipt when
 * one is asked for, and then queues or handles the message according to the flag ReceiveAsync set.
 * Every send goes through SendAsync(IMessageEntity), which turns socket exceptions into a failed
 * SendMessageResult.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using System.Net.Http.Json;
using System.Text.Json;

namespace Torlador.Melbetro.Message.Http
{
    using Exception = System.Exception;
    /// <remarks>
    /// 说明：在消息队列传输中，HttpApi只能是消息的发送者和消息的存储库，不能作为订阅者
    /// </remarks>
    public class HttpApiClientMessageChannel : BaseService, IClientMessageChannel
    {
        /// <summary>
        /// Outgoing socket toward the server; it is also what the Socket property returns.
        /// </summary>
        private HttpApiVirtualSocket _httpSocketToServer;
        /// <summary>
        /// Only its Endpoint and AccessToken are used here; they are sent in the connect message so
        /// the server can call back.
        /// </summary>
        private HttpApiVirtualSocket _httpSocketToClient;
        /// <summary>
        /// Set by ReceiveAsync and false until then, so a message received before that call is
        /// handled at once rather than queued.
        /// </summary>
        private bool _useQueue;
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Transient;
        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
        /// <summary>
        /// Built in the constructor from the server socket's endpoint and not changed anywhere else
        /// in this class.
        /// </summary>
        public IMessageServerApplication ToApplication { get; private set; }
        IMessageApplication IMessageSendChannel.ToApplication { get => ToApplication; }

        public IMessageClientApplication FromApplication { get; private set; }
        IMessageApplication IMessageReceiveChannel.FromApplication { get => FromApplication; }

        public object Socket => _httpSocketToServer;
        public ChannelRoleType RoleType => ChannelRoleType.Any;

        public ChannelProtocolType ProtocolType => ChannelProtocolType.HttpApi;
        public string ChannelName { get; private set; } = "";
        public string OppositeName { get; set; } = "";

        /// <summary>
        /// 心跳时间间隔(秒)；默认60秒
        /// </summary>
        public int HeartingInterval { get; set; } = 60;
        private string AuthorizationCode { get; set; } = "";
        public HttpApiClientMessageChannel(string hostKey, string channelName, string authorizationCode
            , HttpApiVirtualSocket toServerApiSocket, HttpApiVirtualSocket toClientApiSocket)
            : base(false)
        {
            // hostKey, authorizationCode and channelName must be non-empty. The two sockets are
            // not checked, though the server socket's Endpoint is read below.
            if (string.IsNullOrEmpty(hostKey)) throw new ArgumentNullException(nameof(hostKey));
            if (string.IsNullOrEmpty(authorizationCode)) throw new ArgumentNullException(nameof(authorizationCode));
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException(nameof(channelName));
            ChannelName = channelName;
            AuthorizationCode = authorizationCode;
            _httpSocketToServer = toServerApiSocket;
            _httpSocketToClient = toClientApiSocket;

            this.ToApplication = new MessageServerApplication(toServerApiSocket.Endpoint, toServerApiSocket.Endpoint, "在登录结果消息中设置");

            // The client name combines the first internal IP address reported by SysMonitor with
            // the authorization code.
            this.FromApplication = new MessageClientApplication()
            {
                HostKey = hostKey,
                AuthorizationCode = authorizationCode,
                Name = $"{SysMonitor.GetInternalIp(true)[0]}({authorizationCode})"
            };
        }

        /// <summary>
        /// Awaited before the login: the server records the channel while it answers the connect. Failures are only logged
        /// from the result.
        /// </summary>
        public async Task Connect()
        {

            // The connect message carries this channel's name, the callback endpoint and token of
            // the client-side socket, and the authorization code.
            var rs = await SendAsync(new HttpApiClientConnectMessage()
            {
                ChannelNameInClient = ChannelName,
                NotifyUrl = _httpSocketToClient.Endpoint,
                AccessToken = _httpSocketToClient.AccessToken,
                AuthorizationCode = AuthorizationCode,
                ClientName = "Http Client:" + SysMonitor.GetEntryAssemblyName()
            });
            if (!rs.Success)
                this.LogError(ResultCodes.HttpClientConnectedFailed, rs.Message);
        }

        public async Task LoginAsync()
        {
            var message = new ClientLoginMessage(FromApplication.HostKey)
            {
                ClientProgram = SysMonitor.GetEntryAssemblyName(),
                AuthorizationCode = AuthorizationCode,
                ChannelNameInClient = ChannelName,
                Text = "客户端发送登录消息"
            };
            // The login body is serialized as JSON into a client-origin envelope, so it takes the
            // same send path as any other message.
            var rs = await SendAsync(new MessageEntity(MessageFromHostType.Client).SetBody(message, BodyFormatType.Json));
            if (!rs.Success)
                this.LogError(ResultCodes.HttpClientLoginFailed, rs.Message);
        }

        /// <summary>
        /// 发送消息，并返回发送结果
        /// </summary>
        /// <param name="message"></param>
        public async Task<SendMessageResult> SendAsync(IMessage message)
        {
            // Wraps the body in a client-origin JSON envelope and passes it to the entity
            // overload, so exceptions are handled the same way.
            return await SendAsync(new MessageEntity(message, MessageFromHostType.Client, BodyFormatType.Json));
        }

        public async Task<SendMessageResult> SendAsync(IMessageEntity message)
        {
            SendMessageResult rs = null;
            try
            {
                // false requests no encryption for client sends. Any exception becomes a failed
                // result carrying the exception, so callers test rs.Success instead of catching.
                rs = await _httpSocketToServer.SendMessageAsync(message, MessageFromHostType.Client, false);
            }
            catch (Exception ex)
            {
                rs = new SendMessageResult(false, ex.Message, ex);
            }
            return rs;
        }

        public async Task ReceiveAsync(bool useQueue)
        {
            // Only records the flag; nothing is read from the socket here, and the returned task
            // is already complete.
            _useQueue = useQueue;
            await Task.FromResult(true);
        }

        public async Task OnReceivedAsync(IMessageEntity _msg)
        {
            // A receipt is sent for any message that asks for one, except a server receipt itself,
            // so the two sides do not keep answering each other's receipts. The send result of the
            // receipt is not checked.
            if (_msg.Receipt && _msg.ContentType != typeof(MessageReceiptedFromServerMessage).FullName)
            {
                var receiptMessage = CreateMessageReceiptedMessage(_msg);
                await this.SendAsync(receiptMessage);
            }
            if (_useQueue)
            {
                // The message is queued together with the client application and this channel
                // rather than handled here.
                HostedApp.Instance.PutMessageToQueue(FromApplication, _msg, this);
            }
            else
            {
                //不需要排队：即收到消息马上处理
                var rs = await HostedApp.Instance.HandleMessageAsync(FromApplication, _msg, this);
                // A failed handling result is only logged with its message type; nothing is sent
                // back.
                if (!rs.Success)
                    this.LogError(ResultCodes.MessageHandleFailedInClient, rs.Message, rs.MessageType);
            }
        }
        /// <summary>
        /// Both MessageId and ReceivedMessageId take the original message's id. The origin flips: a
        /// Client-origin message yields a Server-origin receipt, and anything else yields a
        /// Client-origin one.
        /// </summary>
        private MessageEntity CreateMessageReceiptedMessage(IMessageEntity entity)
        {
            var body = new MessageReceiptedFromClientMessage()
            {
                MessageId = entity.MessageId,
                ReceivedMessageId = entity.MessageId,
                ReceivedMessageType = entity.ContentType,
                Text = "这是一个来自客户端的消息回执",
                Time = DateTime.Now.ToLongTimeStamp()
            };

            var receiptMessage = new MessageEntity(body
                , entity.From == MessageFromHostType.Client ? MessageFromHostType.Server : MessageFromHostType.Client, BodyFormatType.Json);
            return receiptMessage;
        }

    }
}
