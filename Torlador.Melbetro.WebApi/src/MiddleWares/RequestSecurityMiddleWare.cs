/*
 * Middleware, added by UseSessionSecurity, that handles API controller requests in three steps. It
 * first answers with any pending error report for the request's session token. For actions that
 * need a token check, it then compares the client IP stored in the session with the caller's
 * current IP and submits an ExceptionHook for a mismatch, without stopping the request. The error
 * report check is then repeated, and a report found at that point is returned in place of running
 * the action. Non-API requests, and actions with no ApiServiceAttribute or no controller setting,
 * go straight to the next delegate.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Controllers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Session;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;

#nullable  enable

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    /// <summary>
    /// Adds RequestSecurityMiddleWare to the pipeline at the point where this is called, so it only
    /// sees requests that earlier middleware pass on.
    /// </summary>
    public static class SessionSecurityAppBuilderExtensions
    {
        public static IApplicationBuilder UseSessionSecurity(this IApplicationBuilder app) {
            return app.UseMiddleware<RequestSecurityMiddleWare>();
        }
    }

    public class RequestSecurityMiddleWare
    {
        private readonly RequestDelegate _next;
        /// <summary>
        /// Process-wide flag shared by all requests: it is 0 until the first IP-change warning is
        /// submitted, then Interlocked.Exchange sets it to 1 for good.
        /// </summary>
        private static int _clientIpChangedLogged;

        public RequestSecurityMiddleWare(RequestDelegate next) {
            this._next = next;
        }

        public async Task Invoke(HttpContext context) {
            // Once the response has started nothing more can be written, so the request ends here
            // without calling the rest of the pipeline.
            if (context.Response.HasStarted) {
                return;
            }

            //
            //1.是否“有效的API请求”
            //
            if (!context.IsApiControllerRequest()) {
                await this._next.Invoke(context);
                return;
            }

            //
            // 取出应用程序会话标识
            //
            string? sessionId = context.GetRequestToken();

            //
            //2.是否有错误报告
            //
            IResponseResult? clientEx = await context.HandleExceptionAsync(sessionId);
            // A non-null result means an error report is pending for this session; it is written
            // as the response and the action never runs.
            if (clientEx != null) {
                await context.ResponseDataAsync(clientEx);
                return;
            }

            //
            //3.是否需要验证client secret然后执行
            //
            bool strictIpCheck = false;

            IControllerSetting? controllerSetting = context.GetControllerSetting();
            ApiServiceAttribute? apiSvcAttr = context.GetActionMethodAttribute<ApiServiceAttribute>();
            // Without the attribute or a controller setting there is nothing to base the token
            // check on, so the request continues with no IP comparison.
            if (apiSvcAttr == null ||
                controllerSetting == null)
            {
                await this._next.Invoke(context);
                return;
            }

            //
            //4.是否需要验证会话中的客户端IP
            //
            if (apiSvcAttr.CheckToken == TokenCheckType.AlwaysCheck ||
                (apiSvcAttr.CheckToken == TokenCheckType.Default &&
                  (controllerSetting.AccessLevel == ApiAccessLevel.Admin ||
                   controllerSetting.AccessLevel == ApiAccessLevel.Console ||
                   controllerSetting.AccessLevel == ApiAccessLevel.Member)
                   )
                ) {

                // Reached for AlwaysCheck, or for Default on an Admin, Console or Member
                // controller. For example, Default on a controller with any other access level
                // skips this block.
                var session = context.GetSession();
                var usrClientIP = context.Request.GetClientIp();
                // A request with no session is not compared at all; only a differing stored IP
                // counts as a change.
                if (session != null &&
                    session.ClientIp != usrClientIP)
                {
                    if (strictIpCheck) {
                        new ExceptionHook<MetaCodes>(MetaCodes.W2111,
                                                       session.ClientIp,
                                                       usrClientIP,
                                                       context.Request.Url()).Submit(OperationType.CommitAndError,
                                                                                     LogSource.System);
                    } else {
                        // The IP change is logged once per process; the request
                        // itself is not stopped.
                        if (Interlocked.Exchange(ref _clientIpChangedLogged, 1) == 0)
                        new ExceptionHook<MetaCodes>(MetaCodes.W2114,
                                                       session.ClientIp,
                                                       usrClientIP,
                                                       context.Request.Url()).Submit(OperationType.CommitAndError,
                                                                                     LogSource.System);
                    }
                }
            }

            //
            // 来自客户端的错误报告
            //
            clientEx = await context.HandleExceptionAsync(sessionId);
            // Same check as step 2 with the same session id, run again after the IP comparison and
            // before the action executes.
            if (clientEx != null)
            {
                await context.ResponseDataAsync(clientEx);
                return;
            }

            //
            //5.授权验证已经完成，执行API 
            //
            await this._next.Invoke(context);
        }
    }
}
