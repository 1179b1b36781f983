/*
 * Handles a client's request, on the server, to register a message schema. The schema is
 * registered under the sender's host key with public scope, and the reply is a result message
 * whose Success flag shows whether a schema key came back.
 */
namespace Torlador.Melbetro.Message.Handlers;

using Torlador.Melbetro.Attributes;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端订阅的消息类型注册消息,消息由客户端发送给服务端
/// </summary>
[MyClass("客户端订阅的消息类型注册消息,消息由客户端发送给服务端", type: ClassType.MessageHnadler, mode: UsingMode.Singleton)]
internal class ClientMessageTypeRegisterMessageHandler : MessageHandlerInnerService<ClientMessageTypeRegisterMessage>
{
    /// <summary>
    /// Returning Server makes this the server-side handler for this message type.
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

    /// <summary>
    /// Registers the message schema the client sent, under the client's host key, and answers with a result message.
    /// </summary>
    protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, ClientMessageTypeRegisterMessage message, IMessageSendChannel sendChannel)
    {
        // The message's SchemaKey is passed as both the schema type name and the schema key, and
        // the call runs on the thread pool.
        var schemaKey = await Task.Run(() => Containers.ServicesContainer.GetService<IServersCollectionManageService>()!
            .MessageTypeRegister(message.HostKey, message.SchemaKey, message.SchemaKey, AuthorizationScope.Public, message.JsonSchema, message.Description));
        // A null or empty returned key sets Success to false, and ForMessageKey ties the reply to
        // the request. The outer result below reports true either way.
        var callbackMsg = new MessageHandleResultMessage(HostKey)
        {
            Success = !string.IsNullOrEmpty(schemaKey),
            ForMessageKey = message.Key,
            Message = ""
        };
        return new MessageHandleResult<ClientMessageTypeRegisterMessage>(true, "", new MessageEntity(callbackMsg, MessageFromHostType.Server, BodyFormatType.Json));
    }
}
