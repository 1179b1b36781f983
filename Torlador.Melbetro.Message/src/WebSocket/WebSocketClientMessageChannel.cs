/*
 * Presents a WebSocketClient as a two-way client message channel. FromApplication describes this
 * client (host key, authorization code and channel name), and ToApplication describes the server,
 * built from the URL. Connect starts the socket without waiting, LoginAsync sends a login message,
 * and ReceiveAsync runs the receive loop until the socket ends. Each received message first gets a
 * receipt when asked for one, then goes to the hosted app's queue or handler, chosen by the flag
 * given to ReceiveAsync. Every send is signed and stamped with OppositeName before it goes through
 * the client.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Provider;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Message.WebSocket
{
    using Exception = System.Exception;
    /// <summary>
    /// WebSocket模式的客户端消息通道
    /// </summary>
    internal class WebSocketClientMessageChannel : BaseService, IClientMessageChannel
    {
        #region Properties
        public override ServiceLifeScope LifeScope { get => ServiceLifeScope.Singleton; }
        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
        /// <summary>
        /// 授权码
        /// </summary>
        private string AuthorizationCode { get; set; }
        /// <summary>
        /// 获取网络链接客户端
        /// </summary>
        public WebSocketClient ClientSocket { get; private set; }
        /// <summary>
        /// 方向目标
        /// </summary>
        public IMessageServerApplication ToApplication { get; private set; }
        /// <summary>
        /// Both explicit interface members return the same objects as the typed properties.
        /// </summary>
        IMessageApplication IMessageSendChannel.ToApplication => ToApplication;

        /// <summary>
        /// 消息来源
        /// </summary>
        public IMessageClientApplication FromApplication { get; private set; }

        IMessageApplication IMessageReceiveChannel.FromApplication => FromApplication;

        /// <summary>
        /// 通道扮演的角色
        /// </summary>
        public ChannelRoleType RoleType => ChannelRoleType.TwoWay;

        /// <summary>
        /// 通道协议
        /// </summary>
        public ChannelProtocolType ProtocolType => ChannelProtocolType.WebSocket;
        /// <summary>
        /// 客户端状态
        /// </summary>
        public System.Net.WebSockets.WebSocketState? State => ClientSocket?.State;
        public object Socket { get => ClientSocket.Socket; }
        /// <summary>
        /// 获取或设置通道名称
        /// </summary>
        public string ChannelName { get; private set; } = "";
        /// <summary>
        /// Copied into ReplayChannelName of every message this channel sends.
        /// </summary>
        public string OppositeName { get; set; } = "";
        /// <summary>
        /// 获取或设置心跳间隔时间
        /// </summary>
        public int HeartingInterval { get; set; } = 300;
        #endregion

        #region Constructors
        /// <summary>
        /// 构建通道
        /// </summary>
        /// <param name="channelName">通道名称</param>
        /// <param name="authorizationCode">授权码</param>
        /// <param name="webSocketUrl">链接的URL</param>
        public WebSocketClientMessageChannel(string hostKey, string channelName, string authorizationCode, string webSocketUrl, params KeyValuePair<string, string>[] headers) : base(false)
        {
            // Builds its own client, whose connect and receive errors are only written to the
            // console.
            this.ClientSocket = new WebSocketClient(hostKey, webSocketUrl, ex => { Console.WriteLine("WebSocketClient occured Exception:" + ex.ToString()); }, headers);
            this.ChannelName = channelName;
            this.AuthorizationCode = authorizationCode;
            // The server's two identifiers are both taken from the URL.
            this.ToApplication = new MessageServerApplication(webSocketUrl, webSocketUrl);
            this.FromApplication = new MessageClientApplication()
            {
                HostKey = hostKey,
                AuthorizationCode = authorizationCode,
                Name = channelName,
            };
        }

        /// <summary>
        /// Wraps an existing client, which keeps the URL, headers and error callback it was built
        /// with; ToApplication comes from that client's Uri.
        /// </summary>
        public WebSocketClientMessageChannel(string hostKey, string channelName, string authorizationCode, WebSocketClient webSocket) : base(false)
        {
            this.ChannelName = channelName;
            this.AuthorizationCode = authorizationCode;
            this.ClientSocket = webSocket;
            this.ToApplication = new MessageServerApplication(webSocket.Uri, webSocket.Uri);
            this.FromApplication = new MessageClientApplication()
            {
                HostKey = hostKey,
                AuthorizationCode = authorizationCode,
                Name = channelName,
            };
        }
        #endregion
        /// <summary>
        /// 发送登录消息
        /// </summary>
        /// <returns></returns>
        public async Task LoginAsync()
        {
            // The login message carries the client host key, the entry assembly name and the
            // authorization code. It is sent through SendAsync, so it is signed and stamped like
            // any other message.
            ClientLoginMessage msg = new ClientLoginMessage(FromApplication.HostKey)
            {
                ClientProgram = SysMonitor.GetEntryAssemblyName(),
                AuthorizationCode = AuthorizationCode,
                Text = "客户端发送登录消息"
            };
            await SendAsync(new MessageEntity(MessageFromHostType.Client).SetBody(msg, BodyFormatType.Json));
        }

        /// <summary>
        /// 链接WebSocket
        /// </summary>
        /// <param name="onOpen"></param>
        public void Connect(Action<string> onOpen)
        {
            // Returns before the socket is open, because the client's Connect is not awaited.
            // Sending before onOpen fires gives a failed result.
            ClientSocket.Connect(onOpen);
        }
        /// <summary>
        /// 发起中断操作
        /// </summary>
        /// <returns></returns>
        public async Task Disconnect(Action<string> onClosed)
        {
            await ClientSocket.Disconnect(onClosed);
        }
        /// <summary>
        /// 开始接收消息
        /// </summary>
        /// <param name="useQueue"></param>
        /// <returns></returns>
        public async Task ReceiveAsync(bool useQueue)
        {
            // Set before the receive loop starts, because OnReceivedAsync reads it for every
            // message.
            this._useQueue = useQueue;
            // StartReceiveMessage does not await the async lambda. Messages can therefore be
            // handled concurrently and out of order when handling awaits; a handling error is
            // written to the console.
            await ClientSocket.StartReceiveMessage(async (_msg) =>
            {
                try
                {
                    await this.OnReceivedAsync(_msg);
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine("WebSocketClientMessageChannel occured Exception:" + ex.ToString());
                }
            });
        }
        /// <summary>
        /// 收到服务端的消息事件
        /// </summary>
        /// <param name="_msg"></param>
        /// <returns></returns>
        public async Task OnReceivedAsync(IMessageEntity _msg)
        {
            // A message asking for a receipt is acknowledged before it is handled, unless it is
            // itself a receipt from the server.
            if (_msg.Receipt && _msg.ContentType != typeof(MessageReceiptedFromServerMessage).FullName)
            {
                var receiptMsg = this.CreateMessageReceiptedMessage(_msg);
                await this.SendAsync(receiptMsg);
            }
            // Queued messages are handed off without waiting. Otherwise the handler is awaited,
            // and a failure is only logged.
            if (this._useQueue)
            {
                //放入到应用队列
                HostedApp.Instance.PutMessageToQueue(FromApplication, _msg, this);
            }
            else
            {
                //消息内容处理
                var handleResult = await HostedApp.Instance.HandleMessageAsync(FromApplication, _msg, this);
                if (!handleResult.Success)
                {
                    LogError(ResultCodes.MessageHandleFailedInClient, handleResult.Message, handleResult.MessageType);
                }
            }
        }

        /// <summary>
        /// The receipt reuses the received message id, and its direction is flipped: a message from
        /// a Client is answered as Server, and anything else as Client.
        /// </summary>
        private MessageEntity CreateMessageReceiptedMessage(IMessageEntity entity)
        {
            return new MessageEntity(new MessageReceiptedFromClientMessage()
            {
                MessageId = entity.MessageId,
                ReceivedMessageId = entity.MessageId,
                ReceivedMessageType = entity.ContentType,
                Text = "这是一个来自客户端的消息回执",
                Time = DateTime.Now.ToLongTimeStamp()
            },
            entity.From == MessageFromHostType.Client ? MessageFromHostType.Server : MessageFromHostType.Client,
            BodyFormatType.Json);
        }
        /// <summary>
        /// 发送消息内容
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        async Task<SendMessageResult> IMessageSendChannel.SendAsync(IMessage message)
        {
            // Wraps a bare message as a client-sent JSON entity that carries the client's MerchId.
            return await this.SendAsync(new MessageEntity(message, MessageFromHostType.Client, BodyFormatType.Json)
            {
                MerchId = FromApplication.MerchId,
            });
        }

        async Task<SendMessageResult> IMessageSendChannel.SendAsync(IMessageEntity message)
        {
            return await this.SendAsync(message);
        }

        /// <summary>
        /// 发送消息内容
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public async Task<SendMessageResult> SendAsync(IMessageEntity message)
        {
            // Signs the message when a signature service is available; ClientSocket.SendMessage
            // signs again when its own lookup finds one.
            var signature = GetService<IMessageSignatureService>();
            if(signature!=null)
                message.Signature = signature.GenerateSignature(message);
            byte[] msgBytes = message.GetBytes(false);
            SendMessageResult rs = null;
            try
            {
                // Set before the send so the serialized message carries the reply channel name.
                message.ReplayChannelName = OppositeName;
                rs = await ClientSocket.SendMessage(message);
            }
            catch (Exception ex)
            {
                // A send exception becomes a failed result holding the exception, so callers
                // always receive a result.
                rs = new SendMessageResult(false, ex.Message, ex);
            }
            return rs;
        }

        /// <summary>
        /// Chosen by ReceiveAsync: true queues received messages, false handles each one inline.
        /// </summary>
        private bool _useQueue;
    }
}
