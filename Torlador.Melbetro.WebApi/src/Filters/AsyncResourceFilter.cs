/*
 * Pass-through async resource filter that awaits the rest of the resource pipeline and adds
 * nothing before or after it.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class AsyncResourceFilter : IAsyncResourceFilter
    {
        public async Task OnResourceExecutionAsync(ResourceExecutingContext context, ResourceExecutionDelegate next)
        {
            await next();
        }
    }
}
