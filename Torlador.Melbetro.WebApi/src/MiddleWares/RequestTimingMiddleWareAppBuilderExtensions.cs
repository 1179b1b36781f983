/*
 * Only registers RequestTimingMiddleWare in the pipeline, through an extension with no parameters
 * of its own.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    /// <summary>
    /// 请求时间验证中间件扩展
    /// </summary>
    public static class RequestTimingMiddleWareAppBuilderExtensions
    {
        /// <summary>
        /// 使用请求时间验证中间件
        /// </summary>
        /// <param name="app">应用生成器</param>
        /// <returns></returns>
        public static IApplicationBuilder UseRequestTiming(this IApplicationBuilder app)
        {
            // No extra arguments are passed, so the middleware's constructor can take only the
            // next delegate and services the container resolves.
            return app.UseMiddleware<RequestTimingMiddleWare>();
        }
    }
}
