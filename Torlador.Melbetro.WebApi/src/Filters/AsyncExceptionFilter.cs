/*
 * Async MVC exception filter for unhandled action exceptions. It reports the exception and request
 * URL through an exception hook, then asks the HttpContext exception handler for a response built
 * with the request's token. If a response comes back and the response has not started, that
 * becomes the action result. The exception is always marked handled, so it stops here.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class AsyncExceptionFilter : IAsyncExceptionFilter
    {
        #region 异常过滤器
        public async Task OnExceptionAsync(ExceptionContext context)
        {
            await Task.Run(async () =>
            {
                if (!context.ExceptionHandled)
                {

                    // Prefers the inner exception so a wrapper reports its cause; only one level
                    // is unwrapped.
                    System.Exception ex = context.Exception.InnerException != null ?
                        context.Exception.InnerException : context.Exception;
                    string url = context.HttpContext.Request.Url();

                    new ExceptionHook<MetaCodes>(MetaCodes.AsyncActionExecuteException, ex.Message, ex.ToString(), url)
                        .Submit(OperationType.CommitAndError);

                    //获取是否携带token
                    string token = context.HttpContext.GetRequestToken();
                    //异常处理
                    var result = await context.HttpContext.HandleExceptionAsync(token);
                    if (!context.HttpContext.Response.HasStarted&&result!= null) 
                        context.Result = new ObjectResult(result);

                    //阻止抛出到上层，filter内顶层处理
                    context.ExceptionHandled = true;
                }
            });
        }
        #endregion
    }
}
