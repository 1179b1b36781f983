/*
 * Declares a synchronous authorization check on an HttpContext that returns an
 * AuthorizationCheckResult.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Security
{
    public interface IApiAuthorizationCheckService : IService
    {
        /// <summary>
        /// Callers that omit the member names get "accessToken" and "browserId".
        /// </summary>
        AuthorizationCheckResult Check(HttpContext context, string accessTokenMember = "accessToken", string hostIdMember = "browserId");
    }
}
