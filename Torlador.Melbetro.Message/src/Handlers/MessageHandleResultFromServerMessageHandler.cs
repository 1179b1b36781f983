/*
 * Client-side handler for result messages sent by the server; it acknowledges them with a
 * successful result and otherwise ignores them.
 */
namespace Torlador.Melbetro.Message.Handlers;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端处理来自服务端的【消息处理结果】消息
/// </summary>
[MyClass("客户端处理来自服务端的【消息处理结果】消息", type: ClassType.MessageHnadler, mode: UsingMode.Singleton)]
internal class MessageHandleResultFromServerMessageHandler : MessageHandlerInnerService<MessageHandleResultMessage>
{
    /// <summary>
    /// The Client host type pairs this handler with the server-side handler of the same message
    /// type, so each side handles these results separately.
    /// </summary>
    public override HostType HostType => HostType.Client;

    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="hostKey"></param>
    public MessageHandleResultFromServerMessageHandler(string hostKey)
    : base(hostKey)
    {
    }

    protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, MessageHandleResultMessage message, IMessageSendChannel sendChannel)
    {
        // An empty task is awaited only so the async method contains an await.
        await Task.Run(() => { });
        //客户端暂不处理此结果

        return new MessageHandleResult(nameof(MessageHandleResultMessage), true, "");
    }
}
