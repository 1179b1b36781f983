/*
 * Declares a CORS check on an HttpContext that yields a RequestCorsCheckedResult.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Security
{
    public interface IRequestCorsCheckService : IService
    {

        RequestCorsCheckedResult Check(HttpContext context);
    }
}
