/*
 * Declares async lookups for members, merchant users and merchants, either by merchant key plus
 * key, or for login by app id and callback values that return a LoginDataResult.
 */
using IUnionApp = Torlador.PelroLix.UnionApp.IUnionApp;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Entities;
using Torlador.PelroLix.UnionApp;
using System.Threading.Tasks;

namespace Torlador.PelroLix.SDKServices
{
    /// <summary>
    /// Login lookups take openId, once and state together, as from a login callback.
    /// </summary>
    public interface IGlobalSDKService : IService
    {
        Task<IMember> GetMemberAsync(string merchKey, string key);

        Task<LoginDataResult> GetMemberForLoginAsync(string unionAppId, string openId, string once, string state);
        Task<IMerchant> GetMerchantAsync(string key);
        /// <summary>
        /// Overload that resolves the merchant from an app object instead of a key string.
        /// </summary>
        Task<IMerchant> GetMerchantAsync(IUnionApp app);
        Task<IMerchantUser> GetMerchantUserAsync(string merchKey, string key);
        Task<LoginDataResult> GetMerchantUserForLoginAsync(string unionAppId, string openId, string once, string state);
    }
}
