using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.Message.Http;
using Torlador.Melbetro.Hook;
using WebApiRequestExtensions = Torlador.Melbetro.WebApi.Extensions.HttpRequestExtensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Containers;
using WebApiContextExtensions = Torlador.Melbetro.WebApi.Extensions.HttpContextExtensions;
namespace Torlador.Melbetro.SAAS.Extensions;
using Exception = System.Exception;

// the message server end of HttpContextExtensions.cs (which stays out of the build): the HTTP API message server's requests
public static partial class HttpContextExtensions
{
    /// <summary>
    /// 在消息服务里处理消息
    /// </summary>
    /// <param name="context"></param>
    /// <param name="serverId"></param>
    /// <returns></returns>
    public static async Task HandleMessageInServerAsync(this HttpContext context, string serverId)
    {
        //接收消息
        var clientIp = WebApiRequestExtensions.GetClientIp(context.Request);
        var authorization = WebApiRequestExtensions.GetAuthorization(context.Request);
        if (context.Request.Method != "POST")
        {
            await WebApiContextExtensions.ResponseDataAsync(context, "NOT_SUPPLY", false, "该接口不支持" + context.Request.Method + "请求,来自：" + clientIp, new { });
            return;
        }
        IMessageServerService? httpServer = ServerApp.Instance.GetServer(serverId);
        if (httpServer == null)
        {
            await WebApiContextExtensions.ResponseDataAsync(context, "NOT_SUPPLY", false, "消息服务端程序(" + serverId + ")未启动,来自：" + clientIp, new { });
            return;
        }

        new LogHook<ResultCode>(ResultCode.MessageNotifyFromClient,
            context.TraceIdentifier.ToString(),
            context.Request.Form.Files[0].Name,
            context.Request.Form.Files[0].FileName,
            WebApiRequestExtensions.Url(context.Request)
            ).Debug();
        await Task.Run(async () =>
        {
            var bytes = WebApiContextExtensions.GetUploadFileBytes(context, 0);
            if (bytes.Length == 0)
            {
                await WebApiContextExtensions.ResponseDataAsync(context, "MESSAGE_NO_DATA", false, "消息数据为空", new { });
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff") + "-[MESSAGE_NO_DATA] 收到的消息数据为空");
                return;
            }
            MessageEntity message = MessageEntity.Parse(bytes, MessageFromHostType.Client);
            message.FromIp = clientIp;//覆盖FromIp
            ILogService logger = ServicesContainer.GetService<ILogService>(LogService.Default);
            logger.BeginCapture("");
            try
            {
                var messageType = context.Request.RouteValues["messagetype"].ToString();
                var channel = context.Request.RouteValues["channel"].ToString();
                if (message.ContentType == typeof(HttpApiClientConnectMessage).FullName)
                {//如果是连接请求，加入连接通道
                    HttpApiClientConnectMessage msg = message.GetBody<HttpApiClientConnectMessage>()!;
                    List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("X-Requested-With", "XMLHttpRequest") };
                    if (!string.IsNullOrEmpty(msg.AuthorizationCode))
                    {
                        headers.Add(new KeyValuePair<string, string>("Authorization", msg.AuthorizationCode));
                    }
                    var messageSendChannel = new HttpApiServerMessageSendChannel(serverId,
                        channel!,
                            new HttpApiVirtualSocket(msg.NotifyUrl, msg.AccessToken, headers.ToArray()),
                            new MessageClientApplication
                            {
                                HostKey = msg.HostKey,
                                AuthorizationCode = msg.AuthorizationCode,
                                FromIp = clientIp,
                                Name = msg.ClientName,
                                MerchId = message.MerchId
                            },
                            false
                            )
                    // the client's channel name, known from the connect message: the receipt of the connect (sent before
                    // its handler runs) already names it as the reply channel
                    { OppositeName = msg.ChannelNameInClient };
                    httpServer.AddClientMessageChannel(messageSendChannel);
                }
                message.ReplayChannelName = channel!;//设置应答通道，默认情况下都是收到消息的通道
                if (string.IsNullOrEmpty(message.ReplayChannelName))
                {
                    Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss fff}【Debug】【用户操作】-【未设置ReplayChannelName】- （HTTP通道）{context.TraceIdentifier} Name：{context.Request.Form.Files[0].Name},消息类型：{messageType}");
                }
                else
                {
                    IMessageSendChannel? replaySendChannel = httpServer.GetClientMessageChannel(message.ReplayChannelName);
                    if (replaySendChannel == null)
                    {
                        await WebApiContextExtensions.ResponseDataAsync(context, "CHANNEL_NOT_FOUND", false, "未找到通道(" + message.ReplayChannelName + ")，请先发送连接消息", new { });
                    }
                    else
                    {
                        await httpServer.OnReceivedAsync(replaySendChannel, message);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ResultCode.StartReceiveMessageError, ex.ToString());
            }
            logger.CommitCapture();
        });
        //响应
        await WebApiContextExtensions.ResponseDataAsync(context, "SERVER_HAS_RECIVED_MESSAGE", true, "消息已收到", new { });
    }
}
