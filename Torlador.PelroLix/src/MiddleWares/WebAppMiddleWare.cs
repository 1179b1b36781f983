/*
 * ASP.NET Core middleware that checks requests to actions marked with both ControllerRoute and
 * ApiService attributes for client apps of the Api type. It first stops on a response that has
 * already started. It then relies on the "_not_check_auth" flag in HttpContext.Items exactly as
 * the SDK check does. When checking applies, it verifies the app type, the union app's expiry, the
 * web app's existence and its start/end period, and then the Referer host against the app's
 * AuthDomain list. The first failure writes an error result and ends the request; passing every
 * check calls the next delegate.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Extensions;
using Torlador.PelroLix.UnionApp;

namespace Torlador.PelroLix.MiddleWares;

public class WebAppMiddleWare
{
    private readonly RequestDelegate _next;

    public WebAppMiddleWare(RequestDelegate next)
    {
        _next = next;
    }

    public async Task Invoke(HttpContext context)
    {
        // Once a response is already being sent, nothing more can be written, so the request ends
        // here without calling the next delegate.
        if (context.Response.HasStarted)
        {
            return;
        }

        var controllerAttr = context.GetActionControllerAttribute<ControllerRouteAttribute>();
        var actionAttr = context.GetActionMethodAttribute<ApiServiceAttribute>();
        if (actionAttr == null || controllerAttr == null)
        {
            await _next(context);
            return;
        }

        object checkFlag = false;
        if (!context.Items.ContainsKey("_not_check_auth"))
        {
            await context.ResponseDataAsync(
                new ErrorResult<ResultCode>(ResultCode.AppAuthorizationMiddleWareNotUsing,
                    "WebAppMiddleWare", context.Request.Url()));

            return;
        }

        context.Items.TryGetValue("_not_check_auth", out checkFlag);
        if ((bool) checkFlag)
        {
            await _next(context);
            return;
        }

        var unionApp = context.GetCurrentClientApp();
        if (unionApp.AppType == ClientAppType.None)
        {
            await context.ResponseDataAsync(
                new ErrorResult<ResultCode>(ResultCode.UnionAppTypeError, unionApp.AppId,
                    unionApp.AppType.ToString()));
            return;
        }

        // Only Api-type apps are checked by this middleware; other types pass through unchecked.
        if (unionApp.AppType != ClientAppType.Api)
        {
            await _next(context);
            return;
        }

        if (unionApp.ExpireAt < DateTime.Now.ToShortTimeStamp())
        {
            await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.AppAuthExpired,
                unionApp.AppName, unionApp.AppId));
            return;
        }

        // An Api-type union app with no matching web app is an error, reported with the union app
        // id.
        var app = context.GetCurrentWebApp();
        if (app == null)
        {
            await context.ResponseDataAsync(
                new ErrorResult<ResultCode>(ResultCode.WebAppNotExists, unionApp.AppId));
            return;
        }

        var incTime = DateTime.Now.ToShortTimeStamp();
        if (incTime < app.StartTime || app.EndTime < incTime)
        {
            await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.AppAuthNotInPeriod,
                app.Name, app.ClientId,
                app.StartTime.ToDateTimeString(), app.EndTime.ToDateTimeString()));
            return;
        }

        var ipRs = true;
        if (!string.IsNullOrEmpty(app.AuthDomain))
        {
            var arr = app.AuthDomain.Split(new char[] {',', '，', ' '});
            if (arr.Length > 0)
            {
                ipRs = false;
                // With no Referer, ipRs stays false, so a configured domain list rejects the
                // request.
                if (context.Request.GetUrlReferrer() != null)
                {
                    var ur = new Uri(context.Request.GetUrlReferrer());
                    var host = ur.Host;
                    foreach (var item in arr)
                    {
                        if (item.ToLower() == host)
                        {
                            ipRs = true;
                            break;
                        }
                    }
                }
            }
        }

        if (!ipRs)
        {
            // The error carries the client IP and the host read through GetHost with "X-Host", not
            // the Referer host that was checked.
            await context.ResponseDataAsync(new ErrorResult<ResultCode>(
                ResultCode.WebAppDomainNameNotAuthorized, context.Request.GetClientIp(),
                context.Request.GetHost("X-Host")));
            return;
        }

        await _next(context);
    }
}
