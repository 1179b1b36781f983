/*
 * Declares an asynchronous permission check on an HttpContext that yields a
 * UserPermissionCheckedResult.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Security
{
    public interface IUserPermissionCheckService : IService
    {
        

        Task<UserPermissionCheckedResult> CheckAsync(HttpContext context);
    }
}
