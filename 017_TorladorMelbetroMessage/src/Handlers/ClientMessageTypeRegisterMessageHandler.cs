namespace Torlador.Melbetro.Message.Handlers;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端订阅的消息类型注册消息,消息由客户端发送给服务端
/// </summary>
[MyClass("客户端订阅的消息类型注册消息,消息由客户端发送给服务端", type: ClassType.MessageHandler, usingMode: UsingMode.Singleton)]
internal class ClientMessageTypeRegisterMessageHandler : MessageHandlerInnerService<ClientMessageTypeRegisterMessage>
{
    /// <summary>
    /// Registers this handler only on the server side; a client host does not handle the
    /// type-register message.
    /// </summary>
    public override HostType HostType => HostType.Server;

    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="hostKey"></param>
    public ClientMessageTypeRegisterMessageHandler(string hostKey)
        : base(hostKey)
    {
    }
}
