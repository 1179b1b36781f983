/*
 * Declares the contract for looking up an admin user by key, which may yield null.
 */
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;

namespace Torlador.PelroLix.SDKServices
{
    public interface IAdminSDKService : IService
    {
        Task<IAdminUser?> GetAdminUserAsync(string key);
    }
}
