/*
 * Gives controllers shortcuts to per-request context and to platform services. The current
 * authorization, union app, union app language and union app merchant are read through the
 * request's HttpContext. Members, merchants, merchant users, cached union apps, union app settings
 * and new jobs go through services resolved from ServicesContainer on each call, and the lookups
 * return null when their service is not registered.
 */
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Job;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Security;

namespace Torlador.Melbetro.SAAS.Extensions;

public static class BaseControllerExtensions
{
    /// <summary>
    /// 获取请求的授权信息
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    public static IAuthorizationInfo? GetCurrentAuthorization(this BaseController controller)
    {
        // Delegates to the HttpContext extension, which keeps the result in HttpContext.Items, so
        // repeated calls in one request reuse it.
        return controller.HttpContext.GetCurrentAuthorization();
    }
    /// <summary>
    /// 获取请求的联合应用
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    public static IUnionApp? GetCurrentUnionApp(this BaseController controller)
    {
        // A null result is not stored in the per-request cache, so it is looked up again on the
        // next call.
        return controller.HttpContext.GetCurrentUnionApp();
    }
    /// <summary>
    /// 获取请求的联合应用的语言
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    public static LangCode GetCurrentUnionAppLang(this BaseController controller) 
    {
        var app = controller.GetCurrentUnionApp();
        // Falls back to LangCode.Auto when the request has no union app, so callers always get a
        // language value.
        return app == null ? LangCode.Auto : app.Lang;
    }
    /// <summary>
    /// 获取请求的联合应用的商户
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    public static IMerchant? GetCurrentUnionAppMerchant(this BaseController controller)
    {
        // Resolves the current union app first and then its merchant; the merchant result, null
        // included, is kept for the rest of the request.
        return controller.HttpContext.GetCurrentMerchantByUnionApp();
    }
    /// <summary>
    /// 获取会员(会员使用的MerchKey值)
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="merchKey"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static async Task<IMember?> GetMemberAsync(this BaseController controller, string merchKey, string key)
    {
        // If IGlobalSDKService is not registered, the result is null, and callers cannot tell this
        // apart from a null returned by the service.
        IGlobalSDKService? client = ServicesContainer.GetService<IGlobalSDKService>();
        if (client == null) return null;
        return await client.GetMemberAsync(merchKey, key);
    }

    /// <summary>
    /// 获取商户
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static async Task<IMerchant?> GetMerchantAsync(this BaseController controller, string key)
    {
        // Returns null without calling anything when IGlobalSDKService is not registered.
        IGlobalSDKService? client = ServicesContainer.GetService<IGlobalSDKService>();
        if (client == null) return null;
        return await client.GetMerchantAsync(key);
    }
    /// <summary>
    /// 获取联合应用的商户
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="app"></param>
    /// <returns></returns>
    public static async Task<IMerchant?> GetMerchantAsync(this BaseController controller, UnionApp.IUnionApp app)
    {
        // Overload taking the union app itself; the SDK service resolves the merchant rather than
        // the request's cached union app merchant.
        IGlobalSDKService? client = ServicesContainer.GetService<IGlobalSDKService>();
        if (client == null) return null;
        return await client.GetMerchantAsync(app);
    }
    /// <summary>
    /// 获取商户超管用户
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="merchKey"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static async Task<IMerchantUser?> GetMerchantUserAsync(this BaseController controller, string merchKey, string key)
    {
        IGlobalSDKService? client = ServicesContainer.GetService<IGlobalSDKService>();
        if (client == null) return null;
        return await client.GetMerchantUserAsync(merchKey, key);
    }

    /// <summary>
    /// 获取联合应用(从缓存)
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="unionAppId"></param>
    /// <returns></returns>
    public static IUnionApp? GetUnionApp(this BaseController controller, string unionAppId)
    {
        // Reads through the SAAS adapter's cache by union app id; null when the adapter service is
        // not registered.
        ISAASAdapterService? adapterService = ServicesContainer.GetService<ISAASAdapterService>();
        if (adapterService == null) return null;
        return adapterService.GetUnionAppFromCache(unionAppId);
    }

    /// <summary>
    /// Reads one setting by code for the given union app's UnionAppId; null when
    /// IUnionAppSDKService is not registered.
    /// </summary>
    public static string? GetRequestUnionAppSetting(this BaseController controller, IUnionApp unionApp, string code)
    {
        IUnionAppSDKService? appSDKService = ServicesContainer.GetService<IUnionAppSDKService>();
        if (appSDKService == null) return null;
        return appSDKService.GetUnionAppSetting(unionApp.UnionAppId, code);
    }

    /// <summary>
    /// Creates a job through the merchant job SDK service, passing along the current request's
    /// union app, client IP, manualEnabled flag and RunHostType.WebApi.
    /// </summary>
    public static void NewJob<T>(this BaseController controller, string key, string title, string group, T content, TimerSchedule schedule, bool manualEnabled)
        where T : IJobContent
    {
        var sdkService = ServicesContainer.GetService<IJobSDKMerchClientService>();
        var unionApp = controller.GetCurrentUnionApp();
        var ip = controller.CurrentRequestIp;
        sdkService.NewJob(key, title, group, content, schedule, unionApp, ip, manualEnabled, RunHostType.WebApi);
    }
}
