using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// SAAS平台中与其它开放平台的适配器接口
    /// </summary>
    public interface ISAASAdapterService : IService
    {
        #region CacheChannel
        /// <summary>
        /// CacheChannel的缓存信息
        /// </summary>
        CacheChannelNameSettings CacheChannelNameSettings { get; }
        #endregion

        #region AppInfo
        /// <summary>
        /// 校验开放平台应用的授权码信息
        /// 优先从缓存中读取
        /// </summary>
        /// <param name="authInfo">授权码类型</param>
        /// <returns></returns>
        IUnionApp CheckUnionAppAuthorization(IAuthorizationInfo authInfo);
        /// <summary>
        /// 使用缓存检查开放平台应用的授权码信息
        /// </summary>
        /// <param name="unionApp"></param>
        /// <param name="authInfo"></param>
        /// <param name="requestClient"></param>
        /// <returns></returns>
        bool CheckUnionAppAuthorizationFromCache(IUnionApp unionApp, IAuthorizationInfo authInfo, IRequestClientInfo requestClient);

        /// <summary>
        /// 通过缓存获取指定应用的授权详情信息
        /// </summary>
        /// <param name="unionApp"></param>
        /// <returns></returns>
        IUnionAppAuth GetUnionAppAuthorizationFromCache(IUnionApp unionApp);

        /// <summary>
        /// 通过缓存获取指定的开放平台应用
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <returns></returns>
        IUnionApp GetUnionAppFromCache(string unionAppId);

        /// <summary>
        /// 获取App的信息
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <returns></returns>
        ISDKApp GetSDKApp(string unionAppId);

        /// <summary>
        /// 获取WebApp的信息
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <returns></returns>
        IWebApp GetWebApp(string unionAppId);
        /// <summary>
        /// 获取WxApp的信息
        /// </summary>
        /// <param name="unionAppId"></param>
        /// <returns></returns>
        IWxApp GetWxApp(string unionAppId);
        #endregion

        #region Merchant
        /// <summary>
        /// 根据unionApp关联的商户，从缓存中获取商户的信息
        /// </summary>
        /// <param name="unionApp"></param>
        /// <returns></returns>
        IMerchant GetMerchantFromCache(IUnionApp unionApp);
        /// <summary>
        /// 根据merchUser的信息，从缓存中获取商户的信息
        /// </summary>
        /// <param name="merchUser"></param>
        /// <returns></returns>
        IMerchant GetMerchantFromCache(ISessionMerchUser merchUser);
        /// <summary>
        /// 根据member的信息，从缓存中获取商户的信息
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        IMerchant GetMerchantFromCache(ISessionMember member);
        #endregion

        /// <summary>
        /// 检查访问的API是否在权限范围内
        /// </summary>
        /// <param name="context"></param>
        /// <param name="descriptor"></param>
        /// <param name="controllerRoute"></param>
        /// <param name="api"></param>
        /// <returns></returns>
        ApiPermissionCheckResult ApiPermissionCheck(HttpContext context,
            ControllerActionDescriptor descriptor, IControllerRoute controllerRoute, IApiService api);
    }
}
