/*
 * Registers and implements an ASP.NET Core middleware that turns incoming WebSocket requests into
 * message channels of the WebSocket server service and passes every other request on to the next
 * middleware. For a WebSocket request it runs the optional authorization check and accepts the
 * socket. It then registers a send channel under the request id and sends a connection message.
 * After that it loops, reading whole messages and handing each parsed one to the server service
 * until a close frame arrives or the socket leaves the Open state, and then removes the channel.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    using Exception = System.Exception;
    /// <summary>
    /// WebSocket服务管端请求中间件扩展方法
    /// </summary>
    public static class WebSocketMessageServerIApplicationBuilderExtensions
    {
        /// <summary>
        /// WebSocket管理端请求处理中间件。<para>命名空间：Torlador.Melbetro.WebApi.MiddleWares</para> <para>服务名称：<see cref="WebSockesMessageServerManageMiddleware"/></para>
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static IApplicationBuilder UseWebSocketsMessageServerService(this IApplicationBuilder app)
        {
            // ASP.NET Core builds the middleware with the next delegate; context.WebSockets only
            // reports WebSocket requests when the WebSockets middleware runs earlier in the
            // pipeline.
            return app.UseMiddleware<WebSockesMessageServerManageMiddleware>();
        }
    }
    /// <summary>
    /// WebSocket服务管端请求中间件
    /// </summary>
    public class WebSockesMessageServerManageMiddleware
    {

        private readonly RequestDelegate _next;
        /// <summary>
        /// Resolved once, when the middleware is constructed; if it is null, no authorization check
        /// is made for any connection.
        /// </summary>
        private IAppAuthorizationCheckService _authCheckService = MyType.GetService<IAppAuthorizationCheckService>();
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="next"></param>
        public WebSockesMessageServerManageMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// 调用中间件管理方法
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task Invoke(HttpContext context)
        {
            // Once the response has started, nothing can be changed, so the request is dropped
            // here without calling the next middleware.
            if (context.Response.HasStarted)
            {
                return;
            }

            if (!context.WebSockets.IsWebSocketRequest)
            {
                await _next(context);
                return;
            }

            if (_authCheckService != null)
            {
                // A null result counts as a failure: the connection is aborted before any
                // handshake.
                var authCheckResult = _authCheckService.Check(context);
                if (authCheckResult == null || authCheckResult.Success == false)
                {
                    context.Abort();
                    Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}=======非法链接 终止请求=======");
                    return;
                }
            }
            // The client IP and request id are captured before the upgrade; the id becomes the
            // channel key.
            string fromIp = context.Request.GetClientIp();

            string requestId = context.GetRequestId();
            // Looked up on every request, unlike the authorization service, so a server service
            // registered later is picked up.
            IWebSocketServerService _serverService = ServicesContainer.GetService<IWebSocketServerService>();

            if (_serverService == null)
            {
                context.Abort();
                Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}=======管理端服务暂未启动，不接收请求=======");
                return;
            }

            WebSocket webSocket = null;
            try
            {
                // A failed handshake is only logged; webSocket stays null and the request ends
                // below.
                webSocket = await context.WebSockets.AcceptWebSocketAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}-建立SOCKET链接失败：{ex.ToString()}");
            }

            if (webSocket == null)
            {
                return;
            }
            // Name is left empty; the authorization value comes from the request, which the check
            // above has already accepted.
            IMessageClientApplication app = new MessageClientApplication()
            {
                FromIp = fromIp,
                AuthorizationCode = context.Request.GetAuthorization(),
                Name = ""
            };

            // The channel is registered before the connect message is sent, so the server service
            // knows the client before the client hears from it.
            IMessageSendChannel sendChannel = _serverService.AddClientMessageChannel(requestId, webSocket, app, _serverService.MessageEncypt);

            MessageEntity connectMsg = new MessageEntity(_serverService.GetClientConnectedMessage("None", sendChannel), MessageFromHostType.Server, BodyFormatType.Json);
            // The try starts here so the finally also removes the channel when sending the connect
            // message throws.
            try
            {
            await sendChannel.SendAsync(connectMsg);
            // Awaiting the task keeps Invoke, and so the HTTP request, alive for the whole life of
            // the connection.
            await Task.Run(async () =>
                {
                    var logger = ServicesContainer.GetService<ILogService>(new LogService(LogLevel.Debug));
                    while (webSocket.State == WebSocketState.Open)
                    {
                        // Each iteration's log entries are grouped between BeginCapture and
                        // CommitCapture.
                        logger.BeginCapture("");
                        // With a 4 KB buffer, a 10000-byte message arrives in three reads (4096,
                        // 4096, 1808), all appended to the stream until EndOfMessage.
                        var buffer = new byte[1024 * 4];
                        WebSocketReceiveResult result = null;
                        var received = new System.IO.MemoryStream();
                        try
                        {
                            do
                            {
                                result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), System.Threading.CancellationToken.None);
                                received.Write(buffer, 0, result.Count);
                            } while (!result.EndOfMessage);
                        }
                        catch (WebSocketException wex)
                        {
                            // Clearing the result skips processing; the loop condition then
                            // decides whether another read is attempted.
                            result = null;
                            logger.Error(MetaCodes.W4001, wex.WebSocketErrorCode.ToString());
                        }
                        catch (Exception ex)
                        {
                            result = null;
                            logger.Error(MetaCodes.W4001, ex.ToString());
                        }
                        //close
                        if (result != null)
                        {
                            // A client close frame is answered with a normal closure, and the loop
                            // exits.
                            if (result.MessageType == WebSocketMessageType.Close)
                            {
                                await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "服务接收关闭客户端请求", System.Threading.CancellationToken.None);
                                logger.Info(MetaCodes.Info_WebSocketCloseMessage, result.CloseStatusDescription);
                                logger.CommitCapture();
                                break;
                            }

                            // The whole buffered message is parsed, not only the last fragment,
                            // and is tagged with the client IP captured before the upgrade.
                            MessageEntity msg = MessageEntity.Parse(received.ToArray(), MessageFromHostType.Client);
                            msg.FromIp = fromIp;
                            logger.Info(MetaCodes.Info_WebSocketReceivedMessage, msg.ToString());

                            await _serverService.OnReceivedAsync(sendChannel, msg);
                        }
                        Array.Clear(buffer, 0, buffer.Length);
                        logger.CommitCapture();
                        result = null;
                    }
                });
            }
            finally
            {
                // Runs for a normal close, a socket that stopped being Open and an error, so the
                // channel never outlives the connection.
                _serverService.RemoveClientMessageChannel(sendChannel.ChannelName);
            }
        }
    }

}
