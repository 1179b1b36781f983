/*
 * Declares a lookup that returns the IApiSourceIpBind entries, from the Action namespace, for a
 * request's HttpContext.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Action;

namespace Torlador.Melbetro.WebApi.Security
{
    public interface IRequestSourceIpCheckService : IService
    {


        IApiSourceIpBind[] GetIpList(HttpContext context);
    }
}
