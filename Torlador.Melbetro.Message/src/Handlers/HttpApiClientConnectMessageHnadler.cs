/*
 * Answers a client's HTTP API connect request on the server. It labels the send channel with the
 * client-side channel name and returns a connected message built by the HTTP API server service,
 * or a failure result when that service is not registered.
 */
namespace Torlador.Melbetro.Message.Handlers;

using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using static Torlador.Melbetro.Attributes.MyClassAttribute;

/// <summary>
/// 客户端http请求连接消息处理,消息由客户端发送给服务端
/// </summary>
[MyClass($"客户端http请求连接消息处理,消息由客户端发送给服务端", type: ClassType.MessageHnadler, mode: UsingMode.Singleton)]
internal class HttpApiClientConnectMessageHnadler : MessageHandlerInnerService<HttpApiClientConnectMessage>
{
    public override HostType HostType => HostType.Server;

    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="hostKey"></param>
    public HttpApiClientConnectMessageHnadler(string hostKey) : base(hostKey)
    {

    }

    protected override async Task<IMessageHandleResult> HandleMessageAsync(IMessageApplication application, HttpApiClientConnectMessage message, IMessageSendChannel sendChannel)
    {
        var _serverService = ServicesContainer.GetService<IHttpApiServerService>();

        // Without the server service no connected message can be built, so the request is refused
        // with a failed result that carries no reply entity.
        if (_serverService == null)
        {
            return new MessageHandleResult<HttpApiClientConnectMessage>(false, "管理端服务暂未启动，不接收请求");
        }

        // OppositeName is set before GetClientConnectedMessage runs, and that call receives the
        // same channel object.
        return await Task.Run(() =>
         {
             //设置通道的特征
             sendChannel.OppositeName = message.ChannelNameInClient;

             //组装客户端连接成功消息并返回
             MessageEntity messageEntity = new MessageEntity(_serverService.GetClientConnectedMessage(message.ChannelNameInClient, sendChannel), MessageFromHostType.Server, BodyFormatType.Json);

             //组装处理结果
             return new MessageHandleResult<HttpApiClientConnectMessage>(true, "", messageEntity);
         });
    }
}
