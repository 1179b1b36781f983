/*
 * Decides whether a request to an API action may proceed, using the injected
 * IApiAuthorizationCheckService. The extension registers the middleware with that service as a
 * constructor argument. Invoke then reads the controller setting and the action's
 * ApiServiceAttribute and ApiAuthorizationMemberAttribute from the context. Requests already
 * marked by the "_is_api_request" item, or lacking either the attribute or the setting, go
 * straight to the next middleware. Otherwise the check runs between two HandleExceptionAsync
 * calls, and a pending error response or a failed check result is written and ends the request
 * without calling the next delegate.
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
    /// 接口授权校验中间件扩展
    /// </summary>
    public static class ApiAuthorizationAppBuilderExtensions
    {
        /// <summary>
        /// 使用接口授权校验中间件
        /// </summary>
        /// <param name="app">应用生成器</param>
        /// <param name="apiAuthorizationCheckService">接口授权验证服务接口</param>
        /// <returns></returns>
        public static IApplicationBuilder UseApiAuthorization(this IApplicationBuilder app, IApiAuthorizationCheckService apiAuthorizationCheckService)
        {
            // UseMiddleware passes the service as the extra constructor argument, so one instance
            // serves every request through this middleware.
            return app.UseMiddleware<ApiAuthorizationMiddleWare>(apiAuthorizationCheckService);
        }
    }

    /// <summary>
    /// 填加接口授权校验到请求数据上下文项
    /// 服务层级:5
    /// </summary>
    public class ApiAuthorizationMiddleWare
    {
        private readonly RequestDelegate _next;

        private IApiAuthorizationCheckService? apiAuthCheckService;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="next">请求处理代理</param>
        /// <param name="apiAuthorizationCheckService">接口授权验证服务接口</param>
        public ApiAuthorizationMiddleWare(RequestDelegate next, IApiAuthorizationCheckService? apiAuthorizationCheckService)
        {
            this._next = next;
            this.apiAuthCheckService = apiAuthorizationCheckService;
        }

        /// <summary>
        /// 中间件执行
        /// </summary>
        /// <param name="context">Http请求上下文</param>
        /// <returns></returns>
        public async Task Invoke(HttpContext context)
        {
            // Once the response has started nothing more can be written, so the request ends here
            // without calling the next middleware.
            if (context.Response.HasStarted)
            {
                return;
            }

            //避免重复执行(外部已处理)
            if (context.Items.ContainsKey("_is_api_request") && (bool)context.Items["_is_api_request"]!)
            {
                //执行下级中间件
                await this._next(context);
                return;
            }

            // Reaching here means the "_is_api_request" item is missing or false; the cast above
            // needs that item, when present, to hold a bool.
            IControllerSetting? controllerSetting = context.GetControllerSetting();
            ApiServiceAttribute? apiService = context.GetActionMethodAttribute<ApiServiceAttribute>();
            ApiAuthorizationMemberAttribute? apiAuthorizatonMember = context.GetActionMethodAttribute<ApiAuthorizationMemberAttribute>();
            if (apiService == null || controllerSetting == null)
            {
                //执行下级中间件
                await this._next(context);
                return;
            }

            //添加是否不检查头数据上下文项，后续中间件可以引用此值准备基础数据
            context.Items.TryAdd("_not_check_api_auth", false);

            //配置当前接口是否不进行应用授权校验
            if (!apiService.IsCheckApiAuthorization(controllerSetting))
            {
                // TryAdd above keeps any value an earlier component stored, but this assignment
                // always sets true for actions configured to skip the check.
                context.Items["_not_check_api_auth"] = true;

                //执行下级中间件
                await this._next(context);
                return;
            }

            // This session id is used only to look up a pending error response through
            // HandleExceptionAsync.
            string sessionId = context.GetRequestToken("token", false);

            //处理异常
            var resp = await context.HandleExceptionAsync(sessionId);
            // A non-null result means an error response is already pending before the check runs;
            // it is written and the request stops.
            if (resp != null)
            {
                await context.ResponseDataAsync(resp);
                return;
            }

            //执行接口请求授权服务
            if (this.apiAuthCheckService != null)
            {
                if (apiAuthorizatonMember == null)
                {
                    // Without the attribute, the check looks for members named accessToken and
                    // browserId.
                    apiAuthorizatonMember = new ApiAuthorizationMemberAttribute("accessToken", "browserId");
                }
                // Check is synchronous here, and a null result counts as success below.
                var res = this.apiAuthCheckService.Check(context, apiAuthorizatonMember.AccessTokenMember, apiAuthorizatonMember.HostIdMember);

                //处理异常
                resp = await context.HandleExceptionAsync(sessionId);
                // Checked again after Check, so an error response pending at this point is written
                // in place of the check result.
                if (resp != null)
                {
                    await context.ResponseDataAsync(resp);
                    return;
                }

                if (res != null && !res.Success)
                {
                    // A failed result that carries a response object is sent as-is. Anything else
                    // is wrapped as CheckAppApiAuthorizationFailed with ResultData's text, or with
                    // the fixed 请查看日志 text when ResultData is null.
                    if (res.ResultData is IResponseResult)
                    {
                        await context.ResponseDataAsync((IResponseResult)res.ResultData);
                    }
                    else
                    {
                        await context.ResponseDataAsync(
                            new ErrorResult<MetaCodes>(
                                MetaCodes.CheckAppApiAuthorizationFailed,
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
