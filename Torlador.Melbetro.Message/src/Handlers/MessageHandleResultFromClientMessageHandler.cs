/*
 * Server-side handler for result messages sent by clients; it takes no action on their content and
 * always reports success.
 */
namespace Torlador.Melbetro.Message.Handlers;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 服务端处理来自客户端的【消息处理结果】消息
/// </summary>
[MyClass("服务端处理来自客户端的【消息处理结果】消息", type: ClassType.MessageHnadler, mode: UsingMode.Singleton)]
internal class MessageHandleResultFromClientMessageHandler : MessageHandlerInnerService<MessageHandleResultMessage>
{
    /// <summary>
    /// The Server host type separates this handler from the client-side handler of the same message
    /// type.
    /// </summary>
    public override HostType HostType => HostType.Server;

    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="hostKey"></param>
    public MessageHandleResultFromClientMessageHandler(string hostKey)
    : base(hostKey)
    {
    }

    protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, MessageHandleResultMessage message, IMessageSendChannel sendChannel)
    {
        // An empty task is awaited only so the async method contains an await; it does no work.
        await Task.Run(() => { });

        return new MessageHandleResult(nameof(MessageHandleResultMessage), true, "");
    }
}
