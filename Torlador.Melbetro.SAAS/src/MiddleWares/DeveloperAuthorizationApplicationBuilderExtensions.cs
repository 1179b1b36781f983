/*
 * Turns on development-time header injection for a pipeline by handing one configure service
 * instance both to ServicesContainer and to DeveloperAuthorizationMiddleWare.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Primitives;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.SAAS.MiddleWares
{
    public static class DeveloperAuthorizationApplicationBuilderExtensions
    {
        /// <summary>
        /// 注册全局开发者授权调用中间件
        /// </summary>
        /// <param name="app"></param>
        /// <param name="configureService">开发者授权调用中间件依赖的配置服务接口</param>
        /// <returns></returns>
        public static IApplicationBuilder UseDeveloperAuthorization(this IApplicationBuilder app, IDevelopmentConfigureService configureService)
        {
            ServicesContainer.AddServices(configureService);
            // UseMiddleware passes configureService as the constructor argument after
            // RequestDelegate, while Invoke's IWebHostEnvironment is resolved from DI on each
            // request.
            return app.UseMiddleware<DeveloperAuthorizationMiddleWare>(configureService);
        }
    }
}
