/*
 * A server-side channel to one connected client over a WebSocket. Sending an IMessage through the
 * interface wraps it in a server-origin entity stamped with the client's MerchId. SendAsync then
 * sets the reply channel name, signs the entity when a signature service is registered, packs it,
 * and writes it as one WebSocket frame.
 */
using System.Net.WebSockets;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Message.WebSocket;
using Exception = System.Exception;
/// <summary>
/// 服务端与客户端连接的通道
/// </summary>
internal class WebSocketServerMessageSendChannel : BaseService, IMessageSendChannelInServer
{
    private System.Net.WebSockets.WebSocket _webSocket;

    public override ServiceLifeScope LifeScope => ServiceLifeScope.Transient;
    public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

    public bool Encrypt { get; private set; }
    public string ServerId { get; private set; } = "";
    public string ChannelName { get; private set; } = "";
    public string OppositeName { get; set; } = "";
    public ChannelRoleType RoleType { get; } = ChannelRoleType.Server;
    public ChannelProtocolType ProtocolType { get { return ChannelProtocolType.WebSocket; } }
    public object? Socket => _webSocket;
    public IMessageApplication ToApplication { get; private set; }

    public WebSocketServerMessageSendChannel(string serverId, string channelName, System.Net.WebSockets.WebSocket webSocket, IMessageClientApplication toApp, bool encrypt = false) : base(false)
    {
        ServerId = serverId;
        ChannelName = channelName;
        Encrypt = encrypt;
        _webSocket = webSocket;
        ToApplication = toApp;
    }

    async Task<SendMessageResult> IMessageSendChannel.SendAsync(IMessage message)
    {
        var msg = new MessageEntity(message, MessageFromHostType.Server);
        // The constructor sets ToApplication from an IMessageClientApplication, so this cast
        // holds.
        msg.MerchId = ((IMessageClientApplication)ToApplication).MerchId;
        return await SendAsync(msg);
    }

    public async Task<SendMessageResult> SendAsync(IMessageEntity message)
    {
        // OppositeName starts empty and is set from outside; whatever it holds at send time
        // becomes the entity's ReplayChannelName.
        message.ReplayChannelName = OppositeName;
        var signatureService = GetService<IMessageSignatureService>(null);
        if (signatureService != null)
            message.Signature = signatureService.GenerateSignature(message);

        var packBytes = message.GetBytes(Encrypt);

        SendMessageResult result = null;
        try
        {
            // The whole packet goes out as a single Text frame with endOfMessage true. Send errors
            // come back as a failed result that carries the exception, instead of being thrown.
            await _webSocket.SendAsync(new ArraySegment<byte>(packBytes, 0, packBytes.Length), WebSocketMessageType.Text, true, CancellationToken.None);
            result = new SendMessageResult(true, "");
        }
        catch (Exception ex)
        {
            result = new SendMessageResult(false, ex.Message, ex);
        }

        return result;
    }
}
