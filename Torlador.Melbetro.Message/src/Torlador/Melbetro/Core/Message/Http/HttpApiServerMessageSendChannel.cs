/*
 * Sends message entities from the server side to one connected client over an
 * HttpApiVirtualSocket. Bare messages are wrapped in a server-origin text entity. Every entity
 * gets the opposite side's channel name for replies and, when a signature service resolves, a
 * signature. Socket exceptions come back as a failed ServerSendMessageResult instead of being
 * thrown.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Message;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Core.Message.Http;

public class HttpApiServerMessageSendChannel : BaseService, IMessageSendChannel
{
    public string ChannelName { get; private set; } = "";
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Prototype;

    public bool Encrypt { get; private set; }

    public ChannelRoleType RoleType => ChannelRoleType.Server;

    public ChannelProtocolType ProtocolType => ChannelProtocolType.HttpApi;

    public object Socket => _apiSocket;

    public IMessageApplication ToApplication { get; private set; }

    public string OppositeName { get; set; } = "";

    private HttpApiVirtualSocket _apiSocket;

    public HttpApiServerMessageSendChannel(string channelName, HttpApiVirtualSocket apiSocket, IMessageClientApplication toApp, bool encrypt = false) : base(false)
    {
        ChannelName = channelName;
        Encrypt = encrypt;
        _apiSocket = apiSocket;
        ToApplication = toApp;
    }

    async Task<SendMessageResult> IMessageSendChannel.SendAsync(IMessage message)
    {
        // Wraps the bare message as a text-body entity marked as coming from the server, then
        // takes the same send path as an entity.
        return await SendAsync(new MessageEntity(message, MessageFromHostType.Server, BodyFormatType.Text));
    }

    async Task<SendMessageResult> IMessageSendChannel.SendAsync(IMessageEntity message)
    {
        return await SendAsync(message);
    }

    public async Task<SendMessageResult> SendAsync(IMessageEntity message)
    {
        // This is set before signing, so the entity carries the reply channel name both when its
        // signature is generated and when it is sent.
        message.ReplayChannelName = OppositeName;

        var mss = GetService<IMessageSignatureService>(null);
        if(mss != null)
        {
            message.Signature = mss.GenerateSignature(message);
        }

        SendMessageResult re = null;
        try
        {
            re = await _apiSocket.SendMessageAsync(message, Encrypt);
        }
        catch(Exception ee)
        {
            re = new ServerSendMessageResult(false, ee.Message, ee);
        }
        return re;
    }
}
