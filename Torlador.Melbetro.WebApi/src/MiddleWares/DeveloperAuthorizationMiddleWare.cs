/*
 * In the development environment, adds request headers supplied by IDevelopmentConfigureService to
 * API controller requests before the rest of the pipeline runs. Invoke passes the request on
 * unchanged in four cases: no service was given, the request is not an API controller request, the
 * host is not Development, or neither the controller setting nor ApiServiceAttribute is found.
 * Otherwise each header from GetHeaders is added when absent. When present, it is replaced only if
 * IsOverwriteMode returns true.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    /// <summary>
    /// 接口开发者策略扩展
    /// </summary>
    public static class DeveloperAuthorizationApplicationBuilderExtensions
    {
        /// <summary>
        /// 使用接口开发者策略中间件
        /// </summary>
        /// <param name="app">应用生成器</param>
        /// <param name="configureService">开发者认证配置服务</param>
        /// <returns></returns>
        public static IApplicationBuilder UseDeveloperAuthorization(this IApplicationBuilder app, IDevelopmentConfigureService configureService)
        {
            return app.UseMiddleware<DeveloperAuthorizationMiddleWare>(configureService);
        }
    }

    /// <summary>
    /// 开发者身份认证扩展
    /// 服务层级:5
    /// </summary>
    public class DeveloperAuthorizationMiddleWare
    {
        private readonly RequestDelegate _next;
        private IDevelopmentConfigureService? devConfigService;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="next">请求处理代理</param>
        /// <param name="configureService">开发者认证配置服务</param>
        public DeveloperAuthorizationMiddleWare(RequestDelegate next,IDevelopmentConfigureService? configureService)
        {
            this._next = next;
            this.devConfigService = configureService;
        }

        /// <summary>
        /// 中间件执行
        /// </summary>
        /// <param name="context">Http请求上下文</param>
        /// <returns></returns>
        public async Task Invoke(HttpContext context, IWebHostEnvironment env)
        {
            //没有提供配置服务，则不进行开发者处理
            if (devConfigService == null)
            {
                await this._next(context);
                return;
            }

            //如果请求的不是Api类接口，则验证将直接通过。
            if (!context.IsApiControllerRequest())
            {
                //执行下级中间件
                await this._next(context);
                return;
            }

            // IWebHostEnvironment is taken as an Invoke parameter, so it is resolved from the
            // request's services on each call; any non-Development environment leaves headers
            // untouched.
            if(!env.IsDevelopment())
            {
                //执行下级中间件
                await this._next(context);
                return;
            }

            IControllerSetting? controllerSetting = context.GetControllerSetting();
            ApiServiceAttribute? apiService = context.GetActionMethodAttribute<ApiServiceAttribute>();
            // The request continues when either value is found, so GetHeaders can receive one of
            // them as null.
            if (controllerSetting == null && apiService == null)
            {
                //执行下级中间件
                await this._next(context);
                return;
            }

            //获取达到条件的头数据集合并执行
            var headers = this.devConfigService.GetHeaders(controllerSetting!, apiService!);
            foreach (var item in headers)
            {
                // Example: the request has header X with value a and the configuration supplies b.
                // In overwrite mode X becomes b, otherwise it stays a. A header not yet present is
                // added with b.
                if (context.Request.Headers.ContainsKey(item.Key))
                {
                    //解决直接在请求头提供验证数据问题
                    if (this.devConfigService.IsOverwriteMode())
                    {
                        context.Request.Headers[item.Key] = item.Value;
                    }
                }
                else
                {
                    context.Request.Headers.Add(item.Key, item.Value);
                }
            }

            //执行下级中间件
            await this._next(context);
        }
    }
}
