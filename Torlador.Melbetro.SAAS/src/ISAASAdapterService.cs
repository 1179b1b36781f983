using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.OSS;
using Torlador.Melbetro.SAAS.Session;
using Torlador.Melbetro.SAAS.Terminals;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// Saas系统的适配器服务
    /// 处理授权，应用、商户，的基础对象
    /// </summary>
    public interface ISAASAdapterService : IService
    {

        /// <summary>
        /// 检查应用授权
        /// </summary>
        /// <param name="authInfo"></param>
        /// <returns></returns>
        IUnionApp CheckUnionAppAuthorization(IAuthorizationInfo authInfo);

        /// <summary>
        /// Returns false instead of throwing, unlike CheckUnionAppAuthorization, which returns the
        /// app.
        /// </summary>
        bool CheckUnionAppAuthorizationFromCache(IUnionApp unionApp, IAuthorizationInfo authInfo, IRequestClientInfo requestClient);

        /// <summary>
        /// 从缓存服务中获得联盟App的授权信息
        /// </summary>
        /// <param name="unionApp"></param>
        /// <returns></returns>
        IUnionAppAuth GetUnionAppAuthorizationFromCache(IUnionApp unionApp);

        /// <summary>
        /// 从缓存中获得联盟App的基础信息
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <returns></returns>
        IUnionApp GetUnionAppFromCache(string unionAppId);

        /// <summary>
        /// 获得SDKApp 
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <returns></returns>
        ISDKApp GetSDKApp(string unionAppId);

        /// <summary>
        /// 获得网站服务
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <returns></returns>
        IWebApp GetWebApp(string unionAppId);

        /// <summary>
        /// 获得微信服务
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <returns></returns>
        IWxApp GetWxApp(string unionAppId);

        /// <summary>
        /// 从缓存中获得商户的基础信息
        /// </summary>
        /// <param name="unionApp"></param>
        /// <returns></returns>
        IMerchant? GetMerchantFromCache(IUnionApp unionApp);

        /// <summary>
        /// 从缓存中获得Merchant
        /// </summary>
        /// <param name="merchUser"></param>
        /// <returns></returns>
        IMerchant? GetMerchantFromCache(ISessionMerchUser merchUser);
        /// <summary>
        /// 从缓存中获得Merchant
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        IMerchant? GetMerchantFromCache(ISessionMember member);

        /// <summary>
        /// 从内存中获得商户授权
        /// </summary>
        /// <param name="merchant"></param>
        /// <returns></returns>
        IMerchantAuth GetMerchantAuthFromCache(IMerchant merchant);

        /// <summary>
        /// 从内存中获得商户OSS配置
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        IOssBucketConfig GetMerchantOssBucketConfigFromCache<T>(IMerchant merchant, OssPurposeType ossPurpose, T type) where T : Enum;

        /// <summary>
        /// 检查API的权限
        /// </summary>
        /// <param name="context"></param>
        /// <param name="descriptor"></param>
        /// <param name="controllerRoute"></param>
        /// <param name="api"></param>
        /// <returns></returns>
        ApiPermissionCheckResult ApiPermissionCheck(HttpContext context, ControllerActionDescriptor descriptor, IControllerRoute controllerRoute, IApiService api);

        /// <summary>
        /// 根据域名获得微信授权文件对象
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        IMpDomainAuthorization? GetWxMpDomainAuthorization(string url);

        /// <summary>
        /// 从缓存中获得RSA的公钥
        /// </summary>
        /// <param name="merchant"></param>
        /// <param name="usageType"></param>
        /// <returns></returns>
        IRsaPublicKey GetRsaPublicKeyFromCache(IMerchant merchant, string usageType);

        /// <summary>
        /// 根据公钥Key获得私钥的内容
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        IRsaKeyPair? GetRsaPrivateKeyFromCache(string key);

        /// <summary>
        /// 结合应用的缓存渲染模板页面
        /// </summary>
        /// <param name="terminal"></param>
        /// <param name="tplUrl"></param>
        /// <param name="unionAppInfo"></param>
        /// <returns></returns>
        Task<string> RenderObrorenAppTemplateAsync(ISessionRequestTerminal terminal, string tplUrl, IUnionAppInfoForTemplate unionAppInfo);

        /// <summary>
        /// 根据域名和接口的访问等级获得应用基本信息
        /// </summary>
        /// <param name="domainName"></param>
        /// <param name="accessLevel"></param>
        /// <returns></returns>
        IUnionAppInfoForTemplate GetUnionAppInfoForTemplate(string domainName, ApiAccessLevel accessLevel);
    }
}
