/*
 * Guards WebSocket requests on a configured set of paths. Non-WebSocket requests, and WebSocket
 * requests to other paths, go straight to the next delegate. For a matching request, an
 * authorization service, when one is present, must return a successful result, and an
 * IWebSocketServerService must be registered. Either failure aborts the connection and logs an
 * error code through the default log service. Only when both conditions hold does the request
 * continue to later components.
 */
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.ORM;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi.Security;

#nullable  enable

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    public static class WebSocketMessageServerChannelIApplicationBuilderExtensions
    {
        /// <summary>
        /// Paths are compared as whole PathStrings, which ignore case, so "/ws" matches "/WS" but
        /// not "/ws/chat"; an empty list matches nothing, so every WebSocket request passes through
        /// unchecked.
        /// </summary>
        public static IApplicationBuilder UseWebSocketsMessageServerChannel(
            this IApplicationBuilder app,
            params string[] webSocketPaths
        ) {
            return app.UseMiddleware<WebSocketsMessageServerChannelMiddleware>(webSocketPaths);
        }
    }

    /// <summary>
    /// 消息中转通道的HTTP请求处理中间件
    /// </summary>
    public class WebSocketsMessageServerChannelMiddleware
    {
        private readonly RequestDelegate _next;
        /// <summary>
        /// The authorization service is resolved once per middleware instance; if it is null, the
        /// authorization step is skipped.
        /// </summary>
        private IAuthorizationCheckService _authCheckService = MyType.GetService<IAuthorizationCheckService>();
        private string[] _webSocketPathList = new string[0];

        public WebSocketsMessageServerChannelMiddleware(RequestDelegate next,string[] webSocketPaths) { 
            this._next = next;
            this._webSocketPathList = webSocketPaths;
        }

        public async Task Invoke(HttpContext context) {
            if (context.Response.HasStarted) {
                return;
            }

            // 检验是否为WebSocket请求
            if (!context.WebSockets.IsWebSocketRequest) {
                await this._next.Invoke(context);
                return;
            }

            // 当前连接请求对应的终结点不处理时直接下一步
            if (_webSocketPathList.Where(p =>context.Request.Path == (PathString)p)
                    .Count()==0
               ) {
                await this._next.Invoke(context);
                return;
            }

            //
            // 检验是否带应用程序认证信息
            //
            if (_authCheckService != null) {
                var result = await _authCheckService.CheckAsync(context);

                // A null result counts as a refusal, just like a result whose Success is false.
                if (result == null || !result.Success) {

                    // A refused connection is aborted rather than given a response, and the
                    // refusal is only logged on the server.
                    context.Abort();
                    var logService = ServicesContainer.GetService<ILogService>(Log.LogService.Default);
                    // The error entry is written between BeginCapture and CommitCapture on the
                    // default log service.
                    logService.BeginCapture("");
                    logService.Error(MetaCodes.AppNoAuthorizationFromWebSocket);
                    logService.CommitCapture();
                    return;
                }
            }

            //
            // 检验是否有服务端消息通道服务
            //
            var svrMsgTrsSvc = ServicesContainer.GetService<IWebSocketServerService>();
            // Without a server channel service the connection is aborted before reaching later
            // components.
            if (svrMsgTrsSvc == null)
            {
                context.Abort();
                var logService = ServicesContainer.GetService<ILogService>(Log.LogService.Default);
                logService.BeginCapture("");
                logService.Error(MetaCodes.NoWebSocketServerService);
                logService.CommitCapture();
                return;
            }

            // Nothing here accepts the socket; a later component has to do that.
            await this._next.Invoke(context);
        }
    }
}
