/*
 * Registers five filter types globally on MvcOptions, so each one applies to every controller
 * action. Add<T> registers a type rather than an instance, so each filter is created through the
 * container.
 */
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.WebApi.Filters;

namespace Torlador.Melbetro.WebApi.Extensions
{
    /// <summary>
    /// Http
    /// </summary>
    public static class MvcOptionsExtensions
    {
        /// <summary>
        /// 配置过滤器
        /// </summary>
        /// <param name="configure"></param>
        public static void ConfigureFilters(this MvcOptions configure)
        {
            configure.Filters.Add<AuthorizationFilter>();
            configure.Filters.Add<ResourceFilter>();
            configure.Filters.Add<ActionFilter>();
            configure.Filters.Add<AlwaysRunResultFilter>();
            configure.Filters.Add<AsyncExceptionFilter>();
            
        }
    }
}
