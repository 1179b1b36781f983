/*
 * Contract for fetching an admin user by key and checking a client app's authorization.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using System.Threading.Tasks;

namespace Torlador.PelroLix.SDKServices
{
    public interface IMissionSDKService : IService
    {
        Task<IAdminUser> GetAdminUserAsync(string key);

        IClientApp CheckUnionAppAuthorization(IAuthorizationInfo authorization);
    }
}
