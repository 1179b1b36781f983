/*
 * Asynchronous authorization filter that awaits an empty task and never sets a result, so no
 * request is stopped here.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace Torlador.Melbetro.WebApi.Filters
{
    public class AsyncAuthorizationFilter : IAsyncAuthorizationFilter
    {
        public async Task OnAuthorizationAsync( AuthorizationFilterContext context )
        {
            await Task.Run( () =>
            {
            } );
        }
    }
}
