/*
 * Adds SdkAppMiddleWare to the ASP.NET Core request pipeline through an extension method on
 * IApplicationBuilder.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Terminals;
using Torlador.Melbetro.WebApi;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Entities;
using System.Text.Json;

namespace Torlador.PelroLix.MiddleWares
{
    public static class SdkAppMiddleWareApplicationBuilderExtensions
    {
        /// <summary>
        /// Returns the builder from UseMiddleware so calls chain; call order sets where this
        /// middleware runs.
        /// </summary>
        public static IApplicationBuilder UseSdkApp(this IApplicationBuilder app)
        {
            return app.UseMiddleware<SdkAppMiddleWare>();
        }
    }
}
