/*
 * ASP.NET Core middleware that checks requests to actions marked with both ControllerRoute and
 * ApiService attributes for client apps of the Sdk type. Every other request goes straight to the
 * next delegate. It needs an earlier step to have stored a "_not_check_auth" flag in
 * HttpContext.Items, and it answers with an error when that key is missing. When the flag is
 * false, it loads the current union app and SDK app. It then checks the app type, the union app's
 * expiry, the SDK app's start/end period and, optionally, the allowed controller list, writing an
 * error result and stopping at the first failure.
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

public class SdkAppMiddleWare
{
    private readonly RequestDelegate _next;

    public SdkAppMiddleWare(RequestDelegate next)
    {
        _next = next;
    }

    public async Task Invoke(HttpContext context)
    {
        var controllerAttr = context.GetActionControllerAttribute<ControllerRouteAttribute>();
        var actionAttr = context.GetActionMethodAttribute<ApiServiceAttribute>();
        if (actionAttr == null || controllerAttr == null)
        {
            await _next(context);
            return;
        }

        // The key's presence shows that the authorization step ran earlier in the pipeline. Its
        // absence is reported as an error rather than treated as permission.
        object checkFlag = false;
        if (!context.Items.ContainsKey("_not_check_auth"))
        {
            await context.ResponseDataAsync(
                new ErrorResult<ResultCode>(ResultCode.AppAuthorizationMiddleWareNotUsing,
                    "SdkAppMiddleWare", context.Request.Url()));

            return;
        }

        context.Items.TryGetValue("_not_check_auth", out checkFlag);
        // A true flag skips every app check below. The cast throws if the stored value is not a
        // bool.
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

        // Any app type other than Sdk passes through here without further checks.
        if (unionApp.AppType != ClientAppType.Sdk)
        {
            await _next(context);
            return;
        }

        // ExpireAt and the period bounds below are compared against a short timestamp taken from
        // the local clock.
        if (unionApp.ExpireAt < DateTime.Now.ToShortTimeStamp())
        {
            await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.AppAuthExpired,
                unionApp.AppName, unionApp.AppId));
            return;
        }

        var app = context.GetCurrentSdkApp();
        if (app == null)
        {
            await context.ResponseDataAsync(
                new ErrorResult<ResultCode>(ResultCode.SdkAppNotEixsts, "UnionAppId:" + unionApp.AppId));
            return;
        }

        var incTime = DateTime.Now.ToShortTimeStamp();
        // The period is inclusive at both ends, so a request stamped exactly at StartTime or
        // EndTime passes.
        if (incTime < app.StartTime || app.EndTime < incTime)
        {
            await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.AppAuthNotInPeriod,
                app.Name, app.ClientId,
                app.StartTime.ToDateTimeString(), app.EndTime.ToDateTimeString()));
            return;
        }

        // With CheckController set, a null or empty list denies every controller. Matching uses
        // the controller type's full name with case-sensitive string equality.
        if (app.CheckController)
        {
            if (app.AuthControllers == null || app.AuthControllers.Length == 0)
            {
                await context.ResponseDataAsync(
                    new ErrorResult<ResultCode>(ResultCode.NoAuthorizedControllers));
                return;
            }

            var actionDesc = context.GetControllerActionDescriptor();

            if (!app.AuthControllers.Contains(actionDesc.ControllerTypeInfo.FullName))
            {
                await context.ResponseDataAsync(new ErrorResult<ResultCode>(
                    ResultCode.ControllerNotAuthorization, actionDesc.ControllerTypeInfo.FullName,
                    string.Join(',', app.AuthControllers)));
                return;
            }
        }

        await _next(context);
    }
}
