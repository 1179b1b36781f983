/*
 * Service contract for cache-backed lookups: union apps by ID, client app authorization and a
 * check of it against auth and request client info, and merchants resolved from an app, a merchant
 * user or a member session. It also covers merchant auth, RSA public keys per usage type, RSA
 * private keys by key, and system settings by code.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Session;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.SAAS
{
    public interface ICacheAdapterService : IService
    {
        IUnionApp GetUnionAppFromCache(string unionAppId);

        bool CheckClientAppAuthorizationFromCache(IRequestClientApp unionApp, IAuthorizationInfo authInfo, IRequestClientInfo requestClient);

        IRequestClientAppAuthorization GetClientAppAuthorizationFromCache(IRequestClientApp unionApp);

        IMerchant GetMerchantFromCache(IRequestClientApp unionApp);
        IMerchant GetMerchantFromCache(ISessionMerchUser merchUser);
        IMerchant GetMerchantFromCache(ISessionMember member);

        IMerchantAuth GetMerchantAuthFromCache(IMerchant merchant);

        IRsaPublicKey GetRsaPublicKeyFromCache(IMerchant merchant, string usageType);

        IRsaPrivateKey GetRsaPrivateKeyFromCache(string key);

        string GetSystemSetting(string code);
        
    }
}
