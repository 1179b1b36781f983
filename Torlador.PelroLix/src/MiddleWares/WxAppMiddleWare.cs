/*
 * Middleware that filters requests to actions marked with both ApiServiceAttribute and
 * ControllerRouteAttribute. It relies on an earlier step having stored a bool under
 * "_not_check_auth" in HttpContext.Items; true skips all checks. Otherwise it rejects clients
 * whose AppType is None, lets non-WxOa clients through, and for WxOa clients checks expiry, the
 * linked WeChat app record, its active period and the request's WeChat AppId. Each failure writes
 * an ErrorResult and ends the pipeline without calling the next delegate.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.SAAS;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Extensions;
using Microsoft.AspNetCore.Http;
using Torlador.PelroLix.Core;
using Torlador.PelroLix.Extensions;

namespace Torlador.PelroLix.MiddleWares
{
    /// <summary>
    /// 小程序接收数据处理中间件 
    /// </summary>
    public class WxAppMiddleWare
    {
        private readonly RequestDelegate _next;

        /// <param name="next"></param>
        public WxAppMiddleWare(RequestDelegate next)
        {
            _next = next;
        }

        ///  <summary>
        /// 检查小程序请求的合作站点、授权期限及小程序AppId 
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public async Task Invoke(HttpContext context)
        {
            var apiAttr = context.GetActionMethodAttribute<ApiServiceAttribute>();
            var routeAttr = context.GetActionControllerAttribute<ControllerRouteAttribute>();
            // Requests whose action lacks either attribute skip every check below.
            if (apiAttr == null || routeAttr == null)
            {
                await _next.Invoke(context);
                return;
            }
            // 中间件顺序检查
            if (!context.Items.ContainsKey("_not_check_auth"))
            {
                // A missing key means the middleware that sets it did not run before this one, so
                // the error names this middleware and the request URL.
                await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.AppAuthorizationMiddleWareNotUsing,
                    new[] { nameof(WxAppMiddleWare), context.Request.Url() }));
                return;
            }
            context.Items.TryGetValue("_not_check_auth", out var not_check_auth);
            // The cast assumes the stored value is a bool; true marks an action that needs no
            // authorization checks.
            if ((bool)not_check_auth)
            {
                await _next.Invoke(context);
                return;
            }
            var unionApp = context.GetCurrentClientApp();
            // 合作站点类型检查
            if (unionApp.AppType == ClientAppType.None)
            {
                await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.UnionAppTypeError,
                    new[] { unionApp.AppId, unionApp.AppType.ToString() }));
                return;
            }
            // 不用于微信公众号时，后续不作检查 
            if (unionApp.AppType != ClientAppType.WxOa)
            {
                // Only WxOa clients get the expiry, period and AppId checks.
                await _next.Invoke(context);
                return;
            }
            // 超时检查
            if (unionApp.ExpireAt < DateTime.Now.ToShortTimeStamp())
            {
                // The comparison is strict, so a client whose ExpireAt equals the current
                // timestamp still passes.
                await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.AppAuthExpired,
                    new[] { unionApp.AppName, unionApp.AppId }));
                return;
            }

            var wxapp = context.GetCurrentWxApp();
            if (wxapp == null)
            {
                await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.WxAppNotExists,
                    new[] { unionApp.AppId }));
                return;
            }
            var timestamp = DateTime.Now.ToShortTimeStamp();
            // Both bounds are inclusive: with StartTime 100 and EndTime 200, timestamps 100 and
            // 200 pass, while 99 and 201 fail.
            if (timestamp < wxapp.StartTime || wxapp.EndTime < timestamp)
            {
                await context.ResponseDataAsync(new ErrorResult<ResultCode>(
                    ResultCode.AppAuthNotInPeriod, new[] {
                    wxapp.Name, wxapp.ClientId, wxapp.StartTime.ToDateTimeString(), wxapp.EndTime.ToDateTimeString() }));
                return;
            }
            string unionWxApp = context.Request.GetWechatAppId();// 小程序AppId 
            if (string.IsNullOrEmpty(unionWxApp))
            {
                // A missing or empty AppId is reported as '空' next to the expected AppId and the
                // referrer.
                await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.WxAppCheckedFailed, new[] {
                    $"{wxapp.WxAppId},'空'," + context.Request.GetUrlReferrer() }));
                return;
            }
            if (wxapp.WxAppId != unionWxApp)
            {
                // The error carries the expected AppId, the received AppId and the referrer.
                await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.WxAppCheckedFailed, new[] {
                    $"{wxapp.WxAppId},{unionWxApp}," + context.Request.GetUrlReferrer() }));
                return;
            }

            await _next.Invoke(context);
        }
    }
}
