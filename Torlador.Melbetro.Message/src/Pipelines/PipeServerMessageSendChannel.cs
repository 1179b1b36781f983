/*
 * Server-to-client send channel over a raw socket for the pipeline transport. Both send entry
 * points go through SendMessage. SendMessage tags the message with the opposite channel name,
 * signs it when a signature service is registered, converts it to bytes, and writes them to the
 * socket under a one-at-a-time lock. A plain message body is first wrapped in a server-origin JSON
 * envelope carrying the client application's MerchId.
 */
using Torlador.Melbetro.Core;
using System.IO;
using System.IO.Pipelines;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Torlador.Melbetro.Message.Pipelines
{
    internal class PipeServerMessageSendChannel : BaseService, IMessageSendChannelInServer
    {
        public string ServerId { get; private set; } = "";
        public string ChannelName { get; private set; } = "";
        public string OppositeName { get; set; } = "";

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Transient;
        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);
        /// <summary>
        /// Cast to IMessageClientApplication when a plain message is wrapped, so it must be one for
        /// that path.
        /// </summary>
        public IMessageApplication ToApplication { get; private set; }
        public ChannelRoleType RoleType => ChannelRoleType.Subscriber;
        public ChannelProtocolType ProtocolType => ChannelProtocolType.Pipeline;
        public object Socket => _socket;
        /// <summary>
        /// Has a public setter, so the flag can change after construction and applies to later
        /// sends.
        /// </summary>
        public bool Encrypt { get; set; }

        private Socket _socket;
        /// <summary>
        /// An initial and maximum count of 1 makes this an async mutual-exclusion lock shared by
        /// all sends on this channel instance.
        /// </summary>
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// No argument is checked; the socket is stored and used as given.
        /// </summary>
        public PipeServerMessageSendChannel(string serverId, string channelName, Socket socket, IMessageClientApplication toApp, bool encrypt)
            : base(false)
        {
            this.ServerId = serverId;
            this.ChannelName = channelName;
            _socket = socket;
            ToApplication = toApp;
            Encrypt = encrypt;
        }

        async Task<SendMessageResult> IMessageSendChannel.SendAsync(IMessage message)
        {
            var entity = new MessageEntity(message, MessageFromHostType.Server, BodyFormatType.Json);
            entity.MerchId = ((IMessageClientApplication)ToApplication).MerchId;
            return await SendMessage(entity, _socket);
        }
        public async Task<SendMessageResult> SendAsync(IMessageEntity message)
        {
            return await SendMessage(message, _socket);
        }

        private async Task<SendMessageResult> SendMessage(IMessageEntity message, Socket socket)
        {
            message.ReplayChannelName = this.OppositeName;
            var sign_svc = GetService<IMessageSignatureService>(null);
            if (sign_svc != null)
                message.Signature = sign_svc.GenerateSignature(message);
            // Encrypt is passed on, but GetBytes ignores the flag, so this channel sends plain bytes.
            var data = message.GetBytes(this.Encrypt);
            // A new stream and writer wrap the socket on each send. Sends on this channel (the
            // socket's only one) are serialized so their bytes do not interleave.
            await _sendLock.WaitAsync();
            try
            {
                var stream = new NetworkStream(socket);
                var pw = PipeWriter.Create(stream);
                await pw.WriteAsync(data);
                // The flush pushes the buffered bytes to the stream before the lock is released.
                await pw.FlushAsync();
            }
            finally
            {
                _sendLock.Release();
            }

            // Success is reported once the write and flush finish. An exception from them is not
            // caught here; it reaches the caller after the finally block releases the lock.
            return new SendMessageResult(true, "");
        }
    }
}
