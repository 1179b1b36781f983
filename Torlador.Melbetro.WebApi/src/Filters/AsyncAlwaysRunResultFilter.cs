/*
 * Asynchronous always-run result filter that looks up ApiServiceAttribute but calls next exactly
 * once in either branch, so results execute unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class AsyncAlwaysRunResultFilter : IAsyncAlwaysRunResultFilter
    {
        public async Task OnResultExecutionAsync( ResultExecutingContext context, ResultExecutionDelegate next )
        {
            var apiService = context.ActionDescriptor.EndpointMetadata.OfType<ApiServiceAttribute>().FirstOrDefault();
            // Without the attribute the result still executes. The early return only keeps next
            // from running twice.
            if (apiService == null)
            {
                await next();
                return;
            }
            await next();
        }
    }
}
