/*
 * Turns WebSocket requests into message channels and lets other requests pass to the next
 * middleware. A WebSocket request is checked by the optional authorization service, accepted, and
 * registered with the WebSocket server service as a send channel. The client is then sent a
 * connected message. Incoming frames are reassembled into whole messages, parsed and handed to the
 * server service until the socket stops being open, and then the channel is removed. Log entries
 * for each step are grouped between BeginCapture and CommitCapture calls.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Security;
using System.Net.WebSockets;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    using Exception = System.Exception;
    /// <summary>
    /// WebSockes消息通道服务器端模型
    /// </summary>
    public class WebSockesMessageServerChannelMiddleware
    {
        /// <summary>
        /// 下一个中间件
        /// </summary>
        private readonly RequestDelegate _next;
        /// <summary>
        /// 认证检查服务
        /// </summary>
        private IAuthorizationCheckService? _authCheckService = MyType.GetService<IAuthorizationCheckService>();

        /// <summary>
        /// 新建WebSockesMessageServerChannelMiddleware模型实例
        /// </summary>
        /// <param name="next"></param>
        public WebSockesMessageServerChannelMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// 调用中间件
        /// </summary>
        /// <param name="context">HttpContext</param>
        /// <returns></returns>
        public async Task Invoke(HttpContext context)
        {
            // Returns without calling the next middleware, so nothing later in the pipeline runs
            // for a response that has already started.
            if (context.Response.HasStarted)
            {
                return;
            }

            // WebSocket消息通道请求检查
            if (!context.WebSockets.IsWebSocketRequest)
            {
                // Plain HTTP requests go down the pipeline unchanged.
                await _next.Invoke(context);
                return;
            }

            if (_authCheckService != null)
            {
                // WebSocket认证
                var authResult = await _authCheckService.CheckAsync(context);
                // A null result is handled the same as a failed one: the connection is aborted
                // first and the missing authorization is logged afterwards.
                if (authResult is null || !authResult.Success)
                {
                    context.Abort();
                    var logger = Melbetro.Containers.ServicesContainer.GetService<Log.ILogService>(Log.LogService.Default);

                    logger!.BeginCapture();
                    logger.Error(MetaCodes.AppNoAuthorization);
                    logger.CommitCapture();
                    return;
                }
            }

            // 获取客户端IP
            string clientIp = context.Request.GetClientIp();
            // Both values are read before the socket is accepted; requestId becomes the key under
            // which the send channel is registered below.
            string requestId = context.GetRequestId();

            // Unlike the authorization service, this is resolved on every request, and without it
            // the connection is aborted.
            IWebSocketServerService? _serverService = Melbetro.Containers.ServicesContainer.GetService<IWebSocketServerService>();
            if (_serverService == null)
            {
                context.Abort();
                var logger = Melbetro.Containers.ServicesContainer.GetService<Log.ILogService>(Log.LogService.Default);

                logger!.BeginCapture();
                logger.Error(MetaCodes.NoWebSocketServerService);
                logger.CommitCapture();
                return;
            }

            WebSocket? webSocket = null;
            try
            {
                webSocket = await context.WebSockets.AcceptWebSocketAsync();
            }
            catch (Exception exAcceptWebSocket)
            {
                var logger = Melbetro.Containers.ServicesContainer.GetService<Log.ILogService>(Log.LogService.Default);

                logger!.BeginCapture();
                logger.Error(MetaCodes.CreateWebSocketFailed, exAcceptWebSocket.ToString());
                logger.CommitCapture();
            }

            // The socket is null here only when the accept call threw, which has already been
            // logged.
            if (webSocket is null)
            {
                return;
            }

            MessageClientApplication clientApp = new()
            {
                FromIp = clientIp,
                Name = "",
            };
            // The returned channel is used for the connected message and in the receive loop, and
            // its ChannelName is what removes it from the server service at the end.
            IMessageSendChannel sendChannel = _serverService.AddClientMessageChannel(requestId, webSocket, clientApp, _serverService.MessageEncypt);

            MessageEntity clientMsg = new(_serverService.GetClientConnectedMessage("None", sendChannel), MessageFromHostType.Server, BodyFormatType.Json);
            await sendChannel.SendAsync(clientMsg);

            // Invoke awaits this task, so the request stays in the pipeline for as long as the
            // connection lasts.
            await Task.Run(async () =>
            {
                var logger = Melbetro.Containers.ServicesContainer.GetService<Log.ILogService>(Log.LogService.Default);

                try
                {
                while (webSocket.State == WebSocketState.Open)
                {
                    // Each pass opens one capture and commits it on every path out of the pass, so
                    // the log entries for one message stay together.
                    logger!.BeginCapture();

                    // Each pass gets a fresh 4096-byte buffer; longer messages arrive over several
                    // receives and are joined below.
                    byte[] buffer = new byte[4096];
                    ArraySegment<byte> bufferSegment = new(buffer);

                    WebSocketReceiveResult? receiveResult = null;
                    try
                    {
                        receiveResult = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    }
                    catch (WebSocketException wsEx)
                    {
                        logger!.Error(MetaCodes.W4001, wsEx.WebSocketErrorCode.ToString());
                    }
                    catch (Exception ex)
                    {
                        logger!.Error(MetaCodes.W4001, ex.ToString());
                    }

                    // A null result means the receive threw; the pass is committed and skipped,
                    // and the loop tries again while the state is still Open.
                    if (receiveResult is null)
                    {
                        Array.Clear(buffer, 0, buffer.Count());
                        logger!.CommitCapture();
                        continue;
                    }

                    // A Close frame is answered with NormalClosure, and the loop ends so that the
                    // finally block removes the channel.
                    if (receiveResult.MessageType == WebSocketMessageType.Close) //（四）来自客户端的关闭请求
                    {
                        //发送关闭请求响应
                        await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "服务接收关闭客户端请求", CancellationToken.None);

                        logger!.Info(MetaCodes.Info_WebSocketCloseMessage, receiveResult.CloseStatusDescription);
                        logger.CommitCapture();

                        break;//退出继续接收消息的循环，就会结束这个连接的后端引用
                    }

                    // Receives are gathered until EndOfMessage, so a long or fragmented message
                    // is parsed whole.
                    List<byte> messageBytes = new(bufferSegment.Slice(0, receiveResult.Count));
                    // Each receive overwrites the shared buffer, so its bytes are copied into the
                    // list first. A 10000-byte message, for example, arrives as 4096 + 4096 + 1808
                    // bytes.
                    while (!receiveResult.EndOfMessage)
                    {
                        receiveResult = await webSocket.ReceiveAsync(bufferSegment, CancellationToken.None);
                        messageBytes.AddRange(bufferSegment.Slice(0, receiveResult.Count));
                    }
                    MessageEntity receiveMsg = MessageEntity.Parse(messageBytes.ToArray(), MessageFromHostType.Client);
                    // The sender address on the parsed message is set from the connection's client
                    // IP.
                    receiveMsg.FromIp = clientIp;
                    logger!.Info(MetaCodes.Info_WebSocketReceivedMessage, receiveMsg.ToString());

                    try
                    {
                        // Exceptions from the handler are logged at Info level and swallowed, so a
                        // failing message does not end the connection.
                        await _serverService.OnReceivedAsync(sendChannel, receiveMsg);
                    }
                    catch (Exception exProcessReceivedToEnd)
                    {
                        logger.Info(MetaCodes.MessageHandleError, exProcessReceivedToEnd.ToString());
                    }

                    Array.Clear(buffer, 0, buffer.Count());
                    logger.CommitCapture();

                    receiveResult = null;
                }
                }
                finally
                {
                // Runs after a Close frame, once the state is no longer Open, or when the loop
                // throws.
                _serverService.RemoveClientMessageChannel(sendChannel.ChannelName);
                }
            });
        }
    }
}
