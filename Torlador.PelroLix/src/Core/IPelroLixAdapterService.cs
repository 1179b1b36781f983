/*
 * Service contract for resolving merchants, client apps of each kind, their authorizations, RSA
 * keys and OSS bucket settings, most of them read from cache, plus rendering of obroren app
 * templates.
 */
using IUnionApp = Torlador.PelroLix.UnionApp.IUnionApp;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Terminals;
using Torlador.Melbetro.WebApi;
using Torlador.PelroLix.UnionApp;
using System.Threading.Tasks;

namespace Torlador.PelroLix.Core
{
    public interface IPelroLixAdapterService : IService
    {
        /// <summary>
        /// Asynchronous counterpart of GetMerchantFromCache.
        /// </summary>
        Task<IMerchant> GetMerchantAsync(IClientApp unionApp);
        IMerchant GetMerchantFromCache(IClientApp unionApp);
        IMerchantAuth GetMerchantAuthFromCache(IMerchant merchant);
        IUnionApp GetUnionAppFromCache(string unionAppId);
        ISDKApp GetSDKAppFromCache(string unionAppId);
        IWebApp GetWebAppFromCache(string unionAppId);
        IWxApp GetWxAppFromCache(string unionAppId);
        IClientAppAuth GetUnionAppAuthorizationFromCache(IClientApp unionApp);
        IMpDomainAuthorization GetWxMpDomainAuthorization(string url);
        IRsaPublicKey GetRsaPublicKeyFromCache(IMerchant merchant, string usageType);
        IRsaKeyPair GetRsaPrivateKeyFromCache(string key);
        /// <summary>
        /// T may be any enum, such as one of the OssFor* enums declared alongside OssPurposeType.
        /// </summary>
        Melbetro.SAAS.OSS.IOssBucketConfig GetMerchantOssBucketConfigFromCache<T>(IMerchant merchant, OssPurposeType ossPurpose, T type) where T : System.Enum;
        /// <summary>
        /// The unionAppInfo argument has the type returned by GetUnionAppInfoForTemplate.
        /// </summary>
        Task<string> RenderObrorenAppTemplateAsync(ISessionRequestTerminal terminal, string tplUrl, IUnionAppInfoForTemplate unionAppInfo);
        IUnionAppInfoForTemplate GetUnionAppInfoForTemplate(string domainName, ApiAccessLevel accessLevel);
    }
}
