/*
 * Runs a request-origin check for API controller requests using an IRequestCorsCheckService
 * resolved from ServicesContainer on every request. The extension registers the middleware with no
 * constructor arguments beyond the next delegate. Invoke follows the same order as the other
 * checks. Started responses end processing, and requests that are not API controller requests pass
 * through. HandleExceptionAsync is consulted before and after the check, and a failed result
 * writes an error response instead of calling the next middleware.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;
using Torlador.Melbetro.WebApi.Session;
using System;
using System.Threading.Tasks;

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    /// <summary>
    /// 请求Cors验证中间件扩展
    /// </summary>
    public static class RequestCorsAppBuilderExtensions
    {
        /// <summary>
        /// 使用请求Cors验证中间件
        /// </summary>
        /// <param name="app">应用生成器</param>
        /// <param name="requestCorsService">请求授权验证服务接口</param>
        /// <returns></returns>
        public static IApplicationBuilder UseRequestCors(this IApplicationBuilder app, IRequestCorsCheckService requestCorsService)
        {
            return app.UseMiddleware<RequestCorsMiddleWare>();
        }
    }

    /// <summary>
    /// 填加请求Cors数据验证到请求数据上下文项
    /// 服务层级:5
    /// </summary>
    public class RequestCorsMiddleWare
    {
        private readonly RequestDelegate _next;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="next">请求处理代理</param>
        public RequestCorsMiddleWare(RequestDelegate next)
        {
            this._next = next;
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

            //如果请求的不是Api类接口，则验证将直接通过。
            if (!context.IsApiControllerRequest())
            {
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

            //执行接口请求授权服务
            IRequestCorsCheckService? requestCorsService = ServicesContainer.GetService<IRequestCorsCheckService>();
            // When no service is registered the check is skipped and the request continues.
            if (requestCorsService != null)
            {
                // The result's Success flag decides the outcome; a null result is treated as
                // passing.
                RequestCorsCheckedResult? res = requestCorsService.Check(context);

                //处理异常
                resp = await context.HandleExceptionAsync(sessionId);
                if (resp != null)
                {
                    await context.ResponseDataAsync(resp);
                    return;
                }

                if (res != null && !res.Success)
                {
                    if (res.ResultData is IResponseResult)
                    {
                        await context.ResponseDataAsync((IResponseResult)res.ResultData);
                    }
                    else
                    {
                        // A failed result without its own response object is reported as W1007 in
                        // English, with the request's referrer URL as the message argument.
                        string url = context.Request.GetUrlReferrer();
                        await context.ResponseDataAsync(
                            new ErrorResult<MetaCodes>(
                                MetaCodes.W1007,
                                LangCode.en,
                                url)
                        );
                    }
                    // Every failure path returns before the final line, so the next middleware
                    // never runs for a rejected request.
                    return;
                }
            }

            //执行下级中间件
            await this._next(context);
        }
    }
}
