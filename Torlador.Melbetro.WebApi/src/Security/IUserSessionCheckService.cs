/*
 * Declares a session check on an HttpContext; although the name has no Async suffix, Check returns
 * a Task and must be awaited.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Security
{
    public interface IUserSessionCheckService : IService
    {

        Task<UserSessionCheckedResult> Check(HttpContext context);
    }
}
