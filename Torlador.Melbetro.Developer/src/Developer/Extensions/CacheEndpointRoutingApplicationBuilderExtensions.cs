/*
 * Collects every endpoint from the route builder stored in the application builder's properties,
 * and returns an empty array when none is stored.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Torlador.Melbetro.Developer.Extensions
{
    /// <summary>
    /// 应用请求管道ApplicationBuilder扩展，支持缓存终结点路由
    /// </summary>
    public static class CacheEndpointRoutingApplicationBuilderExtensions
    {
        /// <summary>
        /// Gets the endpoints.
        /// </summary>
        /// <param name="app">App</param>
        /// <returns>Endpoint[].</returns>
        /// 返回终结点路由数组
        public static Endpoint[] GetEndpointRouting(this IApplicationBuilder app)
        {
            var endpoints = new List<Endpoint>();
            if (!app.Properties.ContainsKey("__EndpointRouteBuilder"))
            {
                return endpoints.ToArray();
            }

            var rb = (IEndpointRouteBuilder)app.Properties["__EndpointRouteBuilder"];
            // A stored null passes the cast and is treated like a missing entry; a non-null value
            // of another type makes the cast throw.
            if (rb == null)
            {
                return endpoints.ToArray();
            }

            foreach (var dataSource in rb.DataSources)
            {
                // Sources are read in order, so sources with 3 and 2 endpoints give a 5-element
                // array.
                endpoints.AddRange(dataSource.Endpoints);
            }

            return endpoints.ToArray();
        }
    }
}
