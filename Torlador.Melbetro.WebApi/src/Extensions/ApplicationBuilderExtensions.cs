/*
 * Collects the endpoints registered with the application's endpoint route builder into one array.
 * It reads the builder stored under the "__EndpointRouteBuilder" key in the application builder's
 * property bag, then joins the endpoints of each of its data sources.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;
using System.Collections.Generic;
using Endpoint = Microsoft.AspNetCore.Http.Endpoint;

namespace Torlador.Melbetro.WebApi.Extensions
{
    public static class ApplicationBuilderExtensions
    {
        #region 获取接口服务路由地址表
        /// <summary>
        /// 获取接口服务端点路由
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static Endpoint[] GetEndpointRouting(this IApplicationBuilder app)
        {
            List<Endpoint> _endpoints = new List<Endpoint>();

            // When the key is absent or its value is null, the result is an empty array rather
            // than null.
            if (app.Properties.ContainsKey("__EndpointRouteBuilder"))
            {
                var routeBuilder = (IEndpointRouteBuilder)app.Properties["__EndpointRouteBuilder"];
                if (routeBuilder != null)
                {
                    foreach (var item in routeBuilder.DataSources)
                    {
                        _endpoints.AddRange(item.Endpoints);
                    }
                }
            }
            return _endpoints.ToArray();
        }
        #endregion
    }
}
