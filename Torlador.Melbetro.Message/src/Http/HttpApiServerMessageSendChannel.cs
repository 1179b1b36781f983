/*
 * Server-to-client send channel over the HTTP API virtual socket. Each message is tagged with the
 * opposite channel name, signed when a signature service is registered, and posted with the
 * channel's encryption flag; any exception becomes a failed result. A plain message body is first
 * wrapped in a server-origin JSON envelope carrying the MerchId of the client application.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message.Http
{
    using Exception = System.Exception;
    public class HttpApiServerMessageSendChannel : BaseService, IMessageSendChannelInServer
    {
        public string ServerId { get; private set; } = "";
        public string ChannelName { get; private set; } = "";
        public bool Encrypt { get; private set; }
        public string OppositeName { get; set; } = "";
        /// <summary>
        /// 消息订阅者
        /// </summary>
        public ChannelRoleType RoleType => ChannelRoleType.Subscriber;

        public ChannelProtocolType ProtocolType => ChannelProtocolType.HttpApi;
        public object Socket => _apiSocket;
        /// <summary>
        /// Expected to be an IMessageClientApplication, because SendAsync(IMessage) casts it to
        /// read MerchId.
        /// </summary>
        public IMessageApplication ToApplication { get; private set; }
        private HttpApiVirtualSocket _apiSocket;

        /// <summary>
        /// Scoped, unlike the HTTP server service and the pipe send channel, which are Transient.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Scoped;
        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public HttpApiServerMessageSendChannel(string serverId, string channelName, HttpApiVirtualSocket apiSocket
            , IMessageClientApplication toApp, bool encrypt = false)
            : base(false)
        {
            if (string.IsNullOrEmpty(channelName))
                throw new ArgumentNullException(nameof(channelName));
            this.ServerId = serverId;
            this.ChannelName = channelName;
            this.Encrypt = encrypt;
            _apiSocket = apiSocket;
            this.ToApplication = toApp;
        }
        async Task<SendMessageResult> IMessageSendChannel.SendAsync(IMessage message)
        {
            MessageEntity msg = new MessageEntity(message, MessageFromHostType.Server, BodyFormatType.Json);
            msg.MerchId = ((IMessageClientApplication)ToApplication).MerchId;
            return await SendAsync(msg);
        }

        /// <summary>
        /// 发送消息，并返回发送结果
        /// </summary>
        /// <param name="message"></param>
        public async Task<SendMessageResult> SendAsync(IMessageEntity message)
        {
            // Set before signing, so the value is already in place when the signature is
            // generated.
            message.ReplayChannelName = this.OppositeName;
            //消息签名
            var sign_svc = GetService<IMessageSignatureService>(null);
            if (sign_svc != null)
                message.Signature = sign_svc.GenerateSignature(message);
            SendMessageResult rs = null;
            try
            {
                // Encrypt comes from the constructor and defaults to false.
                rs = await _apiSocket.SendMessageAsync(message, MessageFromHostType.Server, Encrypt);
            }
            catch (Exception ex)
            {
                // Exceptions become a failed result holding the exception, so callers check
                // Success instead of catching.
                rs = new SendMessageResult(false, ex.Message, ex);
            }
            return rs;
        }
    }
}
