/*
 * Razor Pages filter whose selected, executing and executed hooks are all empty, so registering it
 * does not alter page handling.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class PageFilter : IPageFilter
    {
        public void OnPageHandlerExecuted(PageHandlerExecutedContext context)
        {

        }
        public void OnPageHandlerExecuting(PageHandlerExecutingContext context)
        {

        }

        public void OnPageHandlerSelected(PageHandlerSelectedContext context)
        {
        }
    }
}
