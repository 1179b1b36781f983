/*
 * Middleware, added by UseSystemSuspend, that keeps API controller requests from running while the
 * application is not ready, suspended or busy, writing an ErrorResult with a reason name instead.
 * The checks run in order: pending error report for the request token, readiness, suspension, then
 * busy state. The first check that applies writes the response and ends the request. During
 * suspension, actions whose endpoint metadata carries ApiServiceNotSuspendAttribute are still let
 * through. Non-API requests skip every check.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.WebApi.Controllers;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using MetaData = Torlador.Melbetro.Hook.ExceptionHook<Torlador.Melbetro.WebApi.Core.MetaCodes>;

#nullable  enable

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    /// <summary>
    /// 暂停系统服务
    /// </summary>
    public static class SystemSuspendExtensions
    {
        /// <summary>
        /// 暂停系统服务
        /// </summary>
        public static IApplicationBuilder UseSystemSuspend(this IApplicationBuilder app) {
            return app.UseMiddleware<SystemSuspendMiddleWare>();
        }
    }

    public class SystemSuspendMiddleWare
    {
        private readonly RequestDelegate _next;

        public SystemSuspendMiddleWare(RequestDelegate next) {
            this._next = next;
        }

        public async Task Invoke(HttpContext context) {

            // A response that has already started cannot be replaced, so nothing further is done.
            if (context.Response.HasStarted) {
                return;
            }

            //1.是否“有效的API请求”
            if (!context.IsApiControllerRequest()) {
                await this._next.Invoke(context);
                return;
            }

            var clientToken = context.GetRequestToken();
            var clientEx = await context.HandleExceptionAsync(clientToken);
            if (clientEx != null) {
                await context.ResponseDataAsync(clientEx);
                return;
            }

            //2.系统是否就绪
            if (!WebApplication.Instance.IsReady) {
                // Readiness is tested before suspension, so an application that is still starting
                // reports SystemNotReady even if its status is also Suspended.
                await context.ResponseDataAsync(new ErrorResult("SystemNotReady", -1,
                                                                              "系统正在启动，请稍后...",
                                                                              new { }));
                return;
            }

            //3.系统是否暂停
            if (WebApplication.Instance.Status == WebApplicationStatus.Suspended) {
                //  上线/下线相关接口需要允许
                var aplvAuthorizable = context.GetControllerActionDescriptor()
                            .EndpointMetadata.OfType<ApiServiceNotSuspendAttribute>()
                            .Count();
                // A count of zero means the action lacks ApiServiceNotSuspendAttribute and is
                // refused. Any count above zero lets it go on to the busy check, which can still
                // stop it.
                if (aplvAuthorizable == 0) {
                    await context.ResponseDataAsync(new ErrorResult("SystemSuspended", -1,
                                                                    "系统正在维护，请稍后...",
                                                                    new { }));
                    return;
                }
            }

            //4.系统是否忙碌
            if (WebApplication.Instance.IsBusying) {
                // The message comes from WebApplication.Instance.BusyingMsg, so clients see
                // whatever text the application set when it became busy.
                await context.ResponseDataAsync(new ErrorResult("SystemBusying", -1,
                                                                WebApplication.Instance.BusyingMsg,
                                                                new { }));
                return;
            }

            await this._next.Invoke(context);
        }
    }
}
