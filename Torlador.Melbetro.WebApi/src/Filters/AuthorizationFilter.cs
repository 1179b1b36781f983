/*
 * Synchronous authorization filter whose OnAuthorization leaves the context untouched. It sets no
 * result, so every request continues to the next filter.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;

namespace Torlador.Melbetro.WebApi.Filters
{
    /// <summary>
    /// 身份验证过滤器
    /// </summary>
    /// <remarks>此过滤器实现了授权接口</remarks>
    public class AuthorizationFilter : IAuthorizationFilter
    {
        public void OnAuthorization( AuthorizationFilterContext context )
        {
        }
    }
}
