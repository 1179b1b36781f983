/*
 * Registers the request pipeline in a fixed order: request timing and system suspend handling
 * first, then developer and app authorization, the web, SDK and WeChat app middlewares, request
 * security, CORS, source IP, user session and finally permission checks.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http.Features;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.MiddleWares;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.MiddleWares;

namespace Torlador.Melbetro.SAAS.Extensions;

public static class ApplicationBuilderExtensions
{
    /// <summary>
    /// 使用默认的开发环境控制器授权
    /// </summary>
    /// <param name="app"></param>
    /// <param name="devConfigureService"></param>
    /// <returns></returns>
    public static void UsingDefaultMiddleWares(this IApplicationBuilder app, IDevelopmentConfigureService devConfigureService)
    {
        //处理请求时间的中间件(1-1)
        app.UseRequestTiming();
        //处理系统暂停的中间件(1-2)
        app.UseSystemSuspend();
        //开发人员授权(X-API-KEY)(3)
        app.UseDeveloperAuthorization(devConfigureService);
        //应用授权(APPID,APPSECRET)(4)
        app.UseAppAuthorization(new Services.AppAuthorizationCheckService());
        //(核心)网页应用(5)
        app.UseWebApp();
        // ASP.NET Core runs middleware in registration order, so moving a call changes what a
        // later middleware can rely on; for example, the session check is registered after the
        // CORS and source IP checks.
        app.UseSdkApp();
        app.UseWxApp();
        //拦截常见的恶意请求(9)
        app.UseRequestSecurity();
        //跨域检查(10)
        app.UseRequestCors(new Services.RequestCorsCheckService());
        //来源IP(11)
        app.UseRequestSourceIp(new Services.RequestSourceIpCheckService());
        //用户会话(JWT)(12)
        app.UseUserSession(new Services.UserSessionCheckService());
        //权限(13)
        app.UseUserPermission(new Services.UserPermissionCheckService());
    }
}
