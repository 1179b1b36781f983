/*
 * Async lookups for merchant users and members, both scoped by merchant key, and for admin users
 * by key alone.
 */
using Torlador.Melbetro.Core;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS
{
    public interface IUserAdapterService:IService
    {
        Task<IMerchantUser> GetMerchantUserAsync(string merchKey , string key);

        Task<IMember> GetMemberAsync(string merchKey, string key);

        Task<IAdminUser> GetAdminUserAsync(string key);
    }
}
