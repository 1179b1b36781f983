/*
 * In the development environment, adds default headers to API controller requests before passing
 * them on. The configure service chooses the headers from the controller's ControllerRoute
 * attribute and the action's ApiService attribute. Headers the client already sent are kept. In
 * every other case the request passes through unchanged: no configure service, a non-API request,
 * a non-development environment, or neither attribute present.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.SAAS.MiddleWares
{
    /// <summary>
    /// 开发环境授权相关请求自动携带头部的中间件
    /// </summary>
    public class DeveloperAuthorizationMiddleWare
    {
        private readonly RequestDelegate _next;

        private IDevelopmentConfigureService devConfigService;

        /// <summary>
        /// DeveloperAuthorizationMiddleWare 构造函数
        /// </summary>
        /// <param name="next"></param>
        /// <param name="configureService"></param>
        public DeveloperAuthorizationMiddleWare(RequestDelegate next,IDevelopmentConfigureService configureService)
        {
            _next = next;
            devConfigService = configureService;
        }

        /// <summary>
        /// ASP.NET Core supplies env per request, whereas the configure service is fixed at
        /// construction and shared by all requests.
        /// </summary>
        public async Task Invoke(HttpContext context, IWebHostEnvironment env)
        {
            if (devConfigService == null)
            {
                await _next(context);
                return;
            }

            if (context.IsApiControllerRequest() == false)
            {
                await _next(context);
                return;
            }

            //非开发调试环境直接跳过下面的授权逻辑
            if (env.IsDevelopment() == false)
            {
                await _next(context);
                return;
            }

            //控制器类特性
            var controllerRoute = context.GetActionControllerAttribute<ControllerRouteAttribute>();

            //Controller——Action 方法特性
            var apiService = context.GetActionMethodAttribute<ApiServiceAttribute>();

            // Skipped only when both attributes are absent, so GetHeaders may receive one null
            // argument.
            if (controllerRoute == null && apiService == null)
            {
                await _next(context);
                return;
            }

            var headers = devConfigService.GetHeaders(controllerRoute, apiService);

            foreach(var header in headers)
            {
                // If GetHeaders yields X-Tenant=a and the request already carries X-Tenant=b, b is
                // kept; a header the request lacks gets the configured value.
                if (context.Request.Headers.ContainsKey(header.Key) == false)
                {
                    context.Request.Headers.Add(header.Key, header.Value);
                }
            }

            await _next(context);
        }
    }
}
