/*
 * Async service contract for merchant data: merchants by key or by requesting client app, a
 * merchant's auth record, its RSA public key per usage type, and RSA private keys by key.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using System.Threading.Tasks;

namespace Torlador.Melbetro.SAAS
{
    public interface IMerchantAdapterService : IService
    {

        Task<IMerchant> GetMerchantAsync(string key);

        Task<IMerchant> GetMerchantAsync(IRequestClientApp unionApp);

        Task<IMerchantAuth> GetMerchantAuthAsync(IMerchant merchant);

        Task<IRsaPublicKey> GetRsaPublicKeyAsync(IMerchant merchant, string usageType);

        Task<IRsaPrivateKey> GetRsaPrivateKeyAsync(string key);

    }
}
