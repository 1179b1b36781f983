/*
 * Declares an asynchronous authorization check that takes the request's HttpContext and yields an
 * AuthorizationCheckResult.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Security
{
    public interface IAuthorizationCheckService : IService
    {
        Task<AuthorizationCheckResult> CheckAsync(HttpContext context);
    }
}
