/*
 * Synchronous form of the exception filter. It reports the exception, unwrapped one level, with
 * the request URL through an exception hook. It then waits for the HttpContext exception handler
 * to build a response from the request token and marks the exception handled so it goes no
 * further.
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
    public class ExceptionFilter : IExceptionFilter
    {
        #region 异常过滤器
        public void OnException(ExceptionContext context)
        {
            if (!context.ExceptionHandled)
            {

                System.Exception ex = context.Exception.InnerException != null ?
                    context.Exception.InnerException : context.Exception;
                string url = context.HttpContext.Request.Url();

                new ExceptionHook<MetaCodes>(MetaCodes.ActionExecuteException, ex.Message, ex.ToString(), url)
                    .Submit(OperationType.CommitAndError);

                //获取是否携带token
                string token = context.HttpContext.GetRequestToken();
                //异常处理
                var result = context.HttpContext.HandleExceptionAsync(token).GetAwaiter().GetResult();
                // A null handler result leaves context.Result as it was, but the exception is
                // still marked handled below.
                if (result != null) context.Result = new ObjectResult(result);

                //阻止抛出到上层，filter内顶层处理
                context.ExceptionHandled = true;
            }
        }
        #endregion
    }
}
