/*
 * Async result filter that only awaits the next delegate, so results execute exactly as they would
 * without it.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using System.Security.Cryptography;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class AsyncResultFilter : IAsyncResultFilter
    {
        public async Task OnResultExecutionAsync(ResultExecutingContext context, ResultExecutionDelegate next)
        {
            await next();
        }
    }
}
