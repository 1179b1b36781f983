/*
 * Abstract controller base that gives SDK clients two actions. Login rejects callers whose union
 * app is not an SDK app. Otherwise it logs the connection and returns the merchant key, client id,
 * client name, caller IP and the result of GetDes. WriteLog requires the SDK app that HttpContext
 * holds for the request, and logs the posted message with its URL, the client id and the IP.
 */
using System.Threading.Tasks;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.UnionApp;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Extensions;
using Microsoft.Extensions.Hosting;
using System;
using Microsoft.AspNetCore.Mvc;

namespace Torlador.Melbetro.SAAS.Controllers;

public abstract class BaseClientController : SAASController
{
    /// <summary>
    /// This is read from HttpContext on every access, so it is null whenever nothing set a current
    /// SDK app for this request.
    /// </summary>
    protected ISDKApp SDKApp => this.HttpContext.GetCurrentSdkApp();

    public virtual object Login(
                [Service] IUnionAppSDKService unappService
                , string appName
                , [FromForm]string sdkName
                , [FromForm]string sdkVersion)
    {
        string cIp = this.GetClientIp();
        // The IPv6 loopback is rewritten to its IPv4 form, so local callers are logged and
        // returned as 127.0.0.1.
        if (cIp == "::1") { cIp = "127.0.0.1"; }
        if (UnionApp.UnionAppType != UnionAppType.SDKApp)
        {
            return ErrorResult(ResultCode.ClientIsNotSdkApp, new[] { UnionApp.UnionAppId });
        }

        LogInfo(ResultCode.Info_LoginFromClient, new[] { $"客户端({appName},Version:{sdkVersion})登录，来自IP:{cIp};URL:{this.HttpContext.Request.Url()}" });

        return new
        {
            key = UnionApp.MerchKey,
            clientId = UnionApp.UnionAppId, 
            clientName = appName,
            clientIp = cIp,
            DataSigns = GetDes()
        };
    }

    /// <summary>
    /// 写入日志
    /// </summary>
    [ArgumentRule("msg", "日志消息", 1, 200, true)]
    public virtual async Task<object> WriteLog(
                [Service] IUnionAppSDKService unappService
                , [FromForm]string unionAppVersion
                , [FromForm]string instanceName
                , [FromForm]string requestUrl
                , [FromForm]string msg
            )
    {
        string cIp = this.GetClientIp();
        if (cIp == "::1") { cIp = "127.0.0.1"; }

        if (SDKApp == null)
        { return ErrorResult(ResultCode.SdkAppMiddleWareNotUsing, new[] { this.GetType().FullName }); }

        LogInfo(ResultCode.SDKClientLog, new[] { msg, requestUrl, SDKApp.ClientId, cIp });
        await Task.Run(() => {
        });
        return new {};
    }

}
