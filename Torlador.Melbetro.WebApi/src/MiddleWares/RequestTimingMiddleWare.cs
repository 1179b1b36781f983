/*
 * Middleware that, for API controller requests, stores a start timestamp in HttpContext.Items
 * under "request_timing_begin" and then calls the next delegate. Before that, it answers any
 * pending error report for the request token and stops there. Non-API requests pass straight
 * through, and a response that has already started ends processing.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Controllers;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Session;
using Microsoft.AspNetCore.Http;
#nullable  enable

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    /// <summary>
    /// 请求计时前置中间件
    /// </summary>
    public class RequestTimingMiddleWare
    {
        private readonly RequestDelegate _next;

        public RequestTimingMiddleWare(RequestDelegate next) {
            this._next = next;
        }

        public async Task Invoke(HttpContext context) {
            if (context.Response.HasStarted) {
                return;
            }

            //1.是否“有效的API请求”
            if (!context.IsApiControllerRequest()) {
                await this._next.Invoke(context);
                return;
            }

            //2.是否有错误报告
            var clientToken = context.GetRequestToken();
            var clientEx = await context.HandleExceptionAsync(clientToken);
            if (clientEx != null) {
                await context.ResponseDataAsync(clientEx);
                return;
            }

            //3.开始计时
            await Task.Run(() => context.Items.TryAdd("request_timing_begin", DateTime.Now.ToLongTimeStamp()));

            // The timestamp is already in Items at this point, so downstream code reading the key
            // gets the time this middleware ran; TryAdd keeps a value that was stored earlier.
            await this._next.Invoke(context);
        }
    }
}
