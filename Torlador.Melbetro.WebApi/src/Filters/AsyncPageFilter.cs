/*
 * Razor Pages filter that leaves page handling unchanged: handler execution just calls the next
 * delegate, and handler selection awaits an empty task.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class AsyncPageFilter : IAsyncPageFilter
    {
        public Task OnPageHandlerExecutionAsync(PageHandlerExecutingContext context, PageHandlerExecutionDelegate next)
        {
           return next();
        }

        public async Task OnPageHandlerSelectionAsync(PageHandlerSelectedContext context)
        {
            await Task.Run(() =>
            {
            });
        }
    }
}
