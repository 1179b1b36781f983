/*
 * Registers and runs a middleware that requires a live session for API actions that check the
 * token. After the shared early exits and the client error report, an action passes through when
 * it has no ApiServiceAttribute, its controller has no setting, or IsCheckToken is false.
 * Otherwise the request token must be present, the ISessionCacheService must know that session,
 * and the session must not be expired; then an optional IUserSessionCheckService runs. On a
 * failure the middleware redirects to a ReturnUrlAttribute URL when one exists. Without one, it
 * answers with a code-specific error (for AJAX) or a view result in the user's language.
 */
using System;
using System.Threading.Tasks;
using MetaData = Torlador.Melbetro.Hook.ExceptionHook<Torlador.Melbetro.WebApi.Core.MetaCodes>;
using Microsoft.AspNetCore.Mvc.Controllers;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Session;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;

#nullable  enable

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    public static class UserSessionAppBuilderExtensions
    {
        public static IApplicationBuilder UseUserSession(this IApplicationBuilder app, Security.IUserSessionCheckService userSessionService)
        {
            // Without a check service the middleware still checks the session itself (steps 1-6).
            return userSessionService == null ? app.UseMiddleware<UserSessionMiddleWare>() : app.UseMiddleware<UserSessionMiddleWare>(userSessionService);
        }
    }

    /// <summary>
    /// 用户会话验证中间件
    /// </summary>
    public class UserSessionMiddleWare
    {
        private readonly RequestDelegate _next;
        /// <summary>
        /// Optional: when null, step 7 is skipped and a found, unexpired session is enough to reach
        /// the action.
        /// </summary>
        private Security.IUserSessionCheckService? _userSessionService;

        /// <summary>
        /// The default null lets UseMiddleware build the middleware from the next delegate alone.
        /// </summary>
        public UserSessionMiddleWare(RequestDelegate next,Security.IUserSessionCheckService? userSessionService = null)
        {
            this._next = next;
            this._userSessionService = userSessionService;
        }

        public async Task Invoke(HttpContext context)
        {
            // Once a response has started it cannot be redirected or replaced, so the middleware
            // stops without calling the next delegate.
            if (context.Response.HasStarted) {
                return;
            }

            //1.是否“有效的API请求”
            if (!context.IsApiControllerRequest()) {
                await this._next.Invoke(context);
                return;
            }

            //
            // 取出应用程序会话标识
            //
            string? sessionId = context.GetRequestToken();
            
            //2.是否有错误报告
            IResponseResult? clientEx = await context.HandleExceptionAsync(sessionId);
            if (clientEx != null) {
                await context.ResponseDataAsync(clientEx);
                return;
            }

            //
            //3.检测如果是静态文件请求后续处理终结
            //  如GetUserLanguages
            //

            // 取得API请求地址
            ApiServiceAttribute? apiSvcAttr = context.GetActionMethodAttribute<ApiServiceAttribute>();
            // Both values are needed because IsCheckToken reads the controller setting; if either
            // is missing, the request continues unchecked.
            IControllerSetting? ctrlSetting = context.GetControllerSetting();
            if (apiSvcAttr == null ||
                ctrlSetting == null )
            {
                await this._next.Invoke(context);
                return;
            }

            // 允许匿名的请求进入继续执行
            if ( ! apiSvcAttr.IsCheckToken(ctrlSetting) ) {
                await this._next.Invoke(context);
                return;
            }

            //
            // 取出请求上下文的用户的语言环境
            //
            string clientIpAddr = context.Request.GetClientIp();
            // zh_Hans is the default and also the fallback when the first Accept-Language entry,
            // e.g. "en-US" read as en_US, is not a LangCode.
            LangCode userLang = LangCode.zh_CN;
             
            // Only the first entry is used: for a list such as "en-US", "zh-CN", the result is
            // en_US if that LangCode exists, and later entries are never tried.
            string[] languages = context.Request.GetUserLanguages();
            if (languages.Length > 0) {

                userLang = (languages[0].Replace("-", "_").ConvertTo<LangCode>(LangCode.zh_CN));
            }

            //
            //4.验证请求中的会话标识是否存在
            //  此时用户还未登录，需要根据HTTP请求跳转登录页面
            //
            if (string.IsNullOrEmpty(sessionId)) {
                // The action's ReturnUrlAttribute wins over the controller's; each route value is
                // filled into its template before redirecting, and the redirect ends the request.
                ReturnUrlAttribute? returnUrlAttr = context.GetActionMethodAttribute<ReturnUrlAttribute>();
                if (returnUrlAttr == null) {
                    returnUrlAttr = context.GetControllerAttribute<ReturnUrlAttribute>();
                }
                if (returnUrlAttr != null) {
                    // Route values are applied one after another, each call working on the
                    // previous result, so every key can fill its own placeholder.
                    string url = returnUrlAttr.UrlTemplate;
                    foreach (var rv in context.Request.RouteValues) {
                        url = url.FormatUrl(rv.Key, rv.Value);
                    }
                    // Redirect sets the status and Location header; returning right after keeps
                    // any body from being written.
                    context.Response.Redirect(url);
                    return;
                }

                // AJAX请求不应该返回的本地登录界面
                if (ctrlSetting.AccessLevel == ApiAccessLevel.Admin &&
                    !string.IsNullOrEmpty(WebApplication.Instance.LoginUrl)) {
                        context.Response.Redirect(WebApplication.Instance.LoginUrl);
                }

                // AJAX requests get a data error, other requests a view result, both in the user's
                // language.
                if (context.Request.IsAjaxRequest()) {

                        // W2112 marks a request that carries no token at all.
                        await context.ResponseDataAsync(new ErrorResult<MetaCodes>(MetaCodes.W2112, 
                                                  userLang));
                    }
                    else {

                        await context.ResponseDataAsync(new ViewResult<MetaCodes>(MetaCodes.W2112,
                                                  userLang));
                    }
                return;
            }

            //
            //5.静态资源处理完成后，验证Http请求中的Session是否有效
            //  此时用户还未登录，需要跳转登录页面
            //

            var sessionService = ServicesContainer.GetService <Session.ISessionCacheService>();
            // The session is read only after ExistSession confirms it; an unknown id is treated
            // the same as a missing one, with code W2110.
            Session.ISession? session = sessionService.ExistSession(sessionId) ? sessionService.GetSession(sessionId)
                : null;
            // W2110 tells an id the session cache does not know apart from a missing token
            // (W2112).
            if (session == null) {

                // Same ReturnUrl lookup as for a missing token: the action attribute first, then
                // the controller's.
                ReturnUrlAttribute? returnUrlAttr = context.GetActionMethodAttribute<ReturnUrlAttribute>();
                if (returnUrlAttr == null) {
                    returnUrlAttr = context.GetControllerAttribute<ReturnUrlAttribute>();
                }
                if (returnUrlAttr != null) {
                    string url = returnUrlAttr.UrlTemplate;
                    foreach (var rv in context.Request.RouteValues) {
                        url = url.FormatUrl(rv.Key, rv.Value);
                    }
                    context.Response.Redirect(url);
                    return;
                }

                // AJAX请求不应该返回的本地登录界面
                if (ctrlSetting.AccessLevel == ApiAccessLevel.Admin &&
                    !string.IsNullOrEmpty(WebApplication.Instance.LoginUrl)) {
                    context.Response.Redirect(WebApplication.Instance.LoginUrl);
                }

                if (context.Request.IsAjaxRequest()) {

                    await context.ResponseDataAsync(new ErrorResult<MetaCodes>(MetaCodes.W2110,
                                              userLang));
                }
                else {

                    await context.ResponseDataAsync(new ViewResult<MetaCodes>(MetaCodes.W2110,
                                              userLang));
                }
                return;
            }

            //
            //6.验证Http请求中的Session是否过期
            //  此时用户还未登录，需要跳转登录页面
            //  会话（工作上下文）失效时会终止流程
            //
            if  (session.ExpireAt< DateTime.Now ) {
                ReturnUrlAttribute? returnUrlAttr = context.GetActionMethodAttribute<ReturnUrlAttribute>();
                if (returnUrlAttr == null) {
                    returnUrlAttr = context.GetControllerAttribute<ReturnUrlAttribute>();
                }
                if (returnUrlAttr != null) {
                    string url = returnUrlAttr.UrlTemplate;
                    foreach (var rv in context.Request.RouteValues) {
                        url = url.FormatUrl(rv.Key, rv.Value);
                    }
                    context.Response.Redirect(url);
                    return;
                }

                // AJAX请求不应该返回的本地登录界面
                if (ctrlSetting.AccessLevel == ApiAccessLevel.Admin &&
                    !string.IsNullOrEmpty(WebApplication.Instance.LoginUrl)) {
                    context.Response.Redirect(WebApplication.Instance.LoginUrl);
                }

                if (context.Request.IsAjaxRequest()) {

                    await context.ResponseDataAsync(new ErrorResult<MetaCodes>(MetaCodes.W2113,
                                              userLang));
                }
                else {

                    await context.ResponseDataAsync(new ViewResult<MetaCodes>(MetaCodes.W2113,
                                                  userLang));
                }
                return;
            }

            //
            //7.执行User Session检测
            //
            if (this._userSessionService != null) {
                // The custom check runs only for a found, unexpired session, so the service can
                // count on a session existing for this token.
                var result = await this._userSessionService.Check(context);

                // The error report is read after the custom check because that check may have
                // added one, and a report takes priority over the check result.
                clientEx = await context.HandleExceptionAsync(sessionId);
                if (clientEx != null)
                {
                    await context.ResponseDataAsync(clientEx);
                    return;
                }

                // 暂时不支持实现类接口处理失败时的情况
                if (result != null && result.Success == false) {

                    // A null result counts as success; only a result whose Success is false
                    // reaches this failure handling.
                    ReturnUrlAttribute? returnUrlAttr = context.GetActionMethodAttribute<ReturnUrlAttribute>();
                    if (returnUrlAttr == null) {
                        returnUrlAttr = context.GetControllerAttribute<ReturnUrlAttribute>();
                    }
                    if (returnUrlAttr != null) {
                        string url = returnUrlAttr.UrlTemplate;
                        foreach (var rv in context.Request.RouteValues) {
                            url = url.FormatUrl(rv.Key, rv.Value);
                        }
                        context.Response.Redirect(url);
                        return;
                    }

                    // AJAX请求不应该返回的本地登录界面
                    if (ctrlSetting.AccessLevel == ApiAccessLevel.Admin &&
                        !string.IsNullOrEmpty(WebApplication.Instance.LoginUrl)) {
                        context.Response.Redirect(WebApplication.Instance.LoginUrl);
                    }

                    // ResultData that is already a response is sent as-is; otherwise its text, or
                    // null, goes into CheckSessionFailed as an error for AJAX requests or as a
                    // view for others.
                    if (result.ResultData is IResponseResult) {
                        await context.ResponseDataAsync((IResponseResult)result.ResultData);
                    }
                    else {
                        if (context.Request.IsAjaxRequest()) {

                            await context.ResponseDataAsync(new ErrorResult<MetaCodes>(MetaCodes.CheckSessionFailed,
                                                            result.ResultData?.ToString()));
                        } else {

                            await context.ResponseDataAsync(new ViewResult<MetaCodes>(MetaCodes.CheckSessionFailed,
                                                            result.ResultData?.ToString()));
                        }
                    }

                    return;
                }
            }

            // Reached for anonymous actions and for sessions that passed every check.
            await this._next.Invoke(context);
        }
    }
}
