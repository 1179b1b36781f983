/*
 * Runs the application authorization check for requests to API controllers through the injected
 * IAuthorizationCheckService. Invoke first seeds the "_not_check_app_auth" and "_is_api_request"
 * items, marks requests that are not API controller requests, and passes them on. It then lets
 * through actions without ApiServiceAttribute or controller setting, and actions configured to
 * bypass the check. For the rest, the awaited CheckAsync runs between two HandleExceptionAsync
 * calls; a pending error response or a failed result is written, and the next middleware is not
 * called.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    /// <summary>
    /// 应用授权检查中间件扩展
    /// </summary>
    public static class ClientAppAuthorizationAppBuilderExtensions
    {
        /// <summary>
        /// 使用应用授权检查中间件
        /// </summary>
        /// <param name="app">应用生成器</param>
        /// <param name="authorizationService">授权检查服务</param>
        /// <returns></returns>
        public static IApplicationBuilder UseAppAuthorization(this IApplicationBuilder app, IAuthorizationCheckService authorizationService)
        {
            // The service becomes the constructor's second argument; the class is internal, so
            // outside this assembly it can only be added through this extension.
            return app.UseMiddleware<AppAuthorizationMiddleWare>(authorizationService);
        }
    }

    /// <summary>
    /// 应用端应用授权检查中间件
    /// 服务层级:5
    /// </summary>
    internal class AppAuthorizationMiddleWare
    {
        private readonly RequestDelegate _next;
        private IAuthorizationCheckService? _authCheckService;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="next">请求处理代理</param>
        /// <param name="authorizationService">授权检查服务</param>
        public AppAuthorizationMiddleWare(RequestDelegate next, IAuthorizationCheckService? authorizationService)
        {
            this._next = next;
            this._authCheckService = authorizationService;
        }

        /// <summary>
        /// 中间件执行
        /// </summary>
        /// <param name="context">Http请求上下文</param>
        /// <returns></returns>
        public async Task Invoke(HttpContext context)
        {
            if (context.Response.HasStarted)
            {
                return;
            }

            // TryAdd keeps any value already stored, so these two lines only supply defaults of
            // false.
            context.Items.TryAdd("_not_check_app_auth", false);
            context.Items.TryAdd("_is_api_request", false);

            //如果请求的不是Api类接口，则验证将直接通过。
            if (!context.IsApiControllerRequest())
            {
                // The flag is set true only for requests that are not API controller requests.
                // ApiAuthorizationMiddleWare passes any request carrying true straight to the next
                // middleware, so these requests skip its check as well.
                context.Items["_is_api_request"] = true;
                await this._next(context);
                return;
            }

            IControllerSetting? controllerSetting = context.GetControllerSetting();
            var apiService = context.GetActionMethodAttribute<ApiServiceAttribute>();
            // Without the attribute or setting the request proceeds, and "_not_check_app_auth"
            // stays false.
            if (apiService == null || controllerSetting == null)
            {
                //执行下级中间件
                await this._next(context);
                return;
            }

            if (!apiService.IsCheckAppAuthorization(controllerSetting))
            {
                context.Items["_not_check_app_auth"] = true;
                //执行下级中间件
                await this._next(context);
                return;
            }

            string sessionId = context.GetRequestToken("token", false);

            //处理异常
            var resp = await context.HandleExceptionAsync(sessionId);
            if (resp != null)
            {
                await context.ResponseDataAsync(resp);
                return;
            }

            if (this._authCheckService != null)
            {
                // Unlike the API check this one is awaited, and a null result counts as success.
                var res = await this._authCheckService.CheckAsync(context);

                //处理异常
                resp = await context.HandleExceptionAsync(sessionId);
                // An error response pending after the check is written instead of the check
                // result.
                if (resp != null)
                {
                    await context.ResponseDataAsync(resp);
                    return;
                }

                if (res != null && !res.Success)
                {
                    // A failure without a response object is reported as
                    // CheckAppAuthorizationFailed with ResultData's text, or with the fixed log
                    // hint when ResultData is null.
                    if (res.ResultData is IResponseResult)
                    {
                        await context.ResponseDataAsync((IResponseResult)res.ResultData);
                    }
                    else
                    {
                        await context.ResponseDataAsync(
                            new ErrorResult<MetaCodes>(
                                MetaCodes.CheckAppAuthorizationFailed,
                                res.ResultData == null
                                    ? "请查看日志"
                                    : res.ResultData.ToString()!)
                        );
                    }
                    return;
                }
            }

            //执行下级中间件
            await this._next(context);
        }
    }
}
