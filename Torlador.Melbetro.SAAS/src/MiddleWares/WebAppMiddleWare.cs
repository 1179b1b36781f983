/*
 * Gates API actions for union apps of the Web type. It makes the same attribute, auth-switch,
 * type, expiry, record and validity-period checks as the SDK middleware, then limits callers by
 * the host of the request's referrer. UseWebApp adds WebAppMiddleWare to the pipeline. A failed
 * check writes an error result and ends the request without calling the next middleware, and union
 * apps of other types pass through to the rest of the pipeline.
 */
using Torlador.Melbetro.ApiModels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Extensions;
using System;
using System.Threading.Tasks;
using ControllerRouteAttribute = Torlador.Melbetro.WebApi.ControllerRouteAttribute;

namespace Torlador.Melbetro.SAAS.MiddleWares
{
    public static class WebAppMiddleWareApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseWebApp(
            this IApplicationBuilder app)
        {
            return app.UseMiddleware<WebAppMiddleWare>();
        }
    }

    /// <summary>
    /// 云端应用借口验证使用的中间件
    /// 使用此中间件后，必须调用SetNotCheckAuth打开执行开关
    /// </summary>
    public class WebAppMiddleWare
    {
        private readonly RequestDelegate _next;
        public WebAppMiddleWare(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            // If a response has already started further up the pipeline, the request is dropped
            // here and the next middleware is not called.
            if (context.Response.HasStarted)
                return;
            var _method = context.GetActionMethodAttribute<ApiServiceAttribute>();

            var _class = context.GetActionControllerAttribute<ControllerRouteAttribute>();
            // Checks apply only to actions carrying ApiServiceAttribute on a controller with
            // ControllerRouteAttribute. Every other request passes on unchecked.
            if (_method == null || _class == null)
            {
                await this._next.Invoke(context);
                return;
            }

            object _nca = false;
            // Whatever puts this key into Items must run earlier in the pipeline. Without the key
            // the request is refused as a setup error, naming this middleware and the request URL.
            if (!context.Items.ContainsKey("_not_check_auth"))
            {
                await context.ResponseDataAsync(
                    new ErrorResult<ResultCode>(ResultCode.AppAuthorizationMiddleWareNotUsing, new string[2]
                    {
                        nameof (WebAppMiddleWare),
                        context.Request.Url ()
                    }));
                return;
            }
            context.Items.TryGetValue("_not_check_auth", out _nca);
            // The item must be a boxed bool, or the cast throws. True skips all the app checks
            // below.
            if ((bool)_nca)
            {
                await this._next.Invoke(context);
                return;
            }

            UnionApp.IUnionApp _uapp;
            _uapp = context.GetCurrentUnionApp();
            if (_uapp.UnionAppType == UnionApp.UnionAppType.UnDefine)
            {
                await context.ResponseDataAsync(new ErrorResult<ResultCode>(ResultCode.UnionAppTypeError, new string[2]
                {
                    _uapp.UnionAppId,
                    _uapp.UnionAppType.ToString()
                }));
                return;
            }

            // Only Web apps are checked from here on. Other defined types go on to the next
            // middleware.
            if (_uapp.UnionAppType != UnionApp.UnionAppType.Web)
            {
                await this._next.Invoke(context);
                return;
            }

            var timestamp = DateTime.Now.ToShortTimeStamp();
            // Expiry is strict: an ExpireAt equal to the current short timestamp still passes.
            if (_uapp.ExpireAt < timestamp)
            {
                await context.ResponseDataAsync(
                    new ErrorResult<ResultCode>(ResultCode.AppAuthExpired, new string[2]
                    {
                        _uapp.UnionAppName,
                        _uapp.UnionAppId
                    }));
                return;
            }
            var _app = context.GetCurrentWebApp();
            if (_app == null)
            {
                await context.ResponseDataAsync(
                    new ErrorResult<ResultCode>(ResultCode.WebAppNotExists, new string[1]
                    {
                        _uapp.UnionAppId
                    }));
                return;
            }

            var timestamp1 = DateTime.Now.ToShortTimeStamp();
            // The StartTime and EndTime bounds are inclusive, so a current timestamp equal to
            // either one is accepted.
            if (timestamp1 < _app.StartTime || _app.EndTime < timestamp1)
            {
                await context.ResponseDataAsync(
                    new ErrorResult<ResultCode>(ResultCode.AppAuthNotInPeriod, new string[4]
                    {
                        _app.Name,
                        _app.ClientId ,
                        _app.StartTime.ToDateTimeString(DateTimeFormatType.GeneralYearMonthDay),
                        _app.EndTime.ToDateTimeString(DateTimeFormatType.GeneralYearMonthDay)
                    }));
                return;
            }

            var _domain = true;
            // An empty AuthDomain lets any origin through. A non-empty one switches to refusal
            // unless the referrer's host matches one of its entries.
            if (!string.IsNullOrEmpty(_app.AuthDomain))
            {
                // Split keeps empty entries. For example, "a.com, b.com" gives "a.com", "" and
                // "b.com", because the comma and the space each split the text. Empty entries
                // never match a host, and Split always returns at least one element, so the Length
                // test below always holds.
                var _domains = _app.AuthDomain.Split(new char[] { ',', '，', ' ' });
                if (_domains.Length > 0)
                {
                    _domain = false;
                    // With no referrer the request is refused. A referrer that is not an absolute
                    // URI makes the Uri constructor throw.
                    if (context.Request.GetUrlReferrer() != null)
                    {
                        var _uri = new Uri(context.Request.GetUrlReferrer());
                        var _domStr = _uri.Host;
                        foreach (var _domStr2 in _domains)
                        {
                            // Only the host part is compared, without scheme or port. Each entry
                            // is lower-cased and must equal the host exactly, so a subdomain does
                            // not match its parent domain.
                            if (_domStr2.ToLower() == _domStr)
                            {
                                _domain = true;
                                break;
                            }
                        }
                    }
                }
            }
            if (!_domain)
            {
                // The refusal reports the caller's client IP and the value read by GetHost with
                // "X-Host", not the referrer that was tested.
                await context.ResponseDataAsync(
                    new ErrorResult<ResultCode>(ResultCode.WebAppDomainNameNotAuthorized, new string[2]
                    {
                        context.Request.GetClientIp(),
                        context.Request.GetHost("X-Host")
                    }));
                return;
            }
            await this._next.Invoke(context);
        }
    }
}
