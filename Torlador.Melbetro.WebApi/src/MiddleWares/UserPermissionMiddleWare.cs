/*
 * Registers and runs a middleware that can run up to two permission checks before an API action.
 * The first uses the service passed in at registration; the second uses a service whose type is
 * named by the action's UserPermissionCheckAttribute, resolved from ServicesContainer. The checks
 * run only when the action has ApiServiceAttribute, the controller has a setting, the attribute
 * requires the token for that setting, and permission checking is not NotCheck. Like the other
 * middlewares, it first stops on a started response, passes non-API requests through and answers
 * any client error report for the request token. Either check can end the request by writing a
 * failure or exception response; otherwise the next delegate runs.
 */
using System;
using System.Threading.Tasks;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using MetaData = Torlador.Melbetro.Hook.ExceptionHook<Torlador.Melbetro.WebApi.Core.MetaCodes>;

#nullable  enable

namespace Torlador.Melbetro.WebApi.MiddleWares
{
    /// <summary>
    /// UseMiddleware passes the service as an extra constructor argument, and the middleware is
    /// built once, so all requests share this service instance.
    /// </summary>
    public static class PermissionAppBuilderExtensions
    {
        public static IApplicationBuilder UseUserPermission(this IApplicationBuilder app, Security.IUserPermissionCheckService userPermissionService)
        {
            return app.UseMiddleware<UserPermissionMiddleWare>(userPermissionService);
        }
    }

    /// <summary>
    /// 用户权限验证中间件
    /// </summary>
    public class UserPermissionMiddleWare
    {
        private readonly RequestDelegate _next;
        /// <summary>
        /// Set once in the constructor and read by every request that passes through this
        /// middleware instance.
        /// </summary>
        private Security.IUserPermissionCheckService? _permCheckService;

        public UserPermissionMiddleWare(RequestDelegate next, Security.IUserPermissionCheckService? userPermissionCheckService)
        {
            this._next = next;
            this._permCheckService = userPermissionCheckService;
        }

        /// <summary>
        /// Each exit either writes a response and returns, or hands over to _next; no path does
        /// both.
        /// </summary>
        public async Task Invoke(HttpContext context)
        {
            // Once a response has started, its status and headers can no longer change, so nothing
            // more is done here, not even the next delegate.
            if (context.Response.HasStarted) {
                return;
            }

            //
            //1.是否“有效的API请求”
            //
            if (!context.IsApiControllerRequest()) {
                await this._next.Invoke(context);
                return;
            }

            //
            // 取出应用程序会话标识
            //
            string? sessionId = context.GetRequestToken();
            

            //
            //2.是否有错误报告
            //
            IResponseResult? clientEx = await context.HandleExceptionAsync(sessionId);
            if (clientEx != null) {
                await context.ResponseDataAsync(clientEx);
                return;
            }

            //
            //3.检测如果是静态文件请求后续处理终结
            //  如GetUserLanguages
            //

            // 取得Http请求地址
            ApiServiceAttribute? apiSvcAttr = context.GetActionMethodAttribute<ApiServiceAttribute>();
            // Requests whose action has no ApiServiceAttribute skip permission checks entirely.
            if (apiSvcAttr == null) {
                await this._next.Invoke(context);
                return;
            }

            var languages = context.GetUserLanguages();

            // Without a controller setting there is no input for IsCheckToken, so the request
            // continues unchecked rather than being refused.
            var actionDescriptor = context.GetControllerActionDescriptor();
            var ctrlSetting = context.GetControllerSetting();
            if (ctrlSetting == null ||
                actionDescriptor == null) {
                await this._next.Invoke(context);
                return;
            }

            //
            //4.权限验证
            //
            if (apiSvcAttr.IsCheckToken(ctrlSetting) &&
                apiSvcAttr.CheckPermission != PermissionCheckType.NotCheck) {
                // With no global service the step is skipped and only the attribute-named service
                // can refuse the request.
                if (this._permCheckService != null) {

                    // A thrown exception is kept here and handled after the try block, so it skips
                    // the success test entirely.
                    System.Exception? toThrow = null;
                    try {
                        // A null result, or one whose Success is not false, counts as a pass and
                        // falls through to the attribute-named check.
                        var result = await this._permCheckService.CheckAsync(context);

                        // 暂时不支持实现类接口处理失败时的情况
                        if (result != null &&
                            result.Success == false) {

                            // A result that is itself a response is sent as-is; anything else is
                            // wrapped as CheckPermissionFailure with its text.
                            if (result.ResultData is IResponseResult) {
                                await context.ResponseDataAsync((IResponseResult)result.ResultData);
                            } else {

                                await context.ResponseDataAsync(new ErrorResult<MetaCodes>(MetaCodes.CheckPermissionFailure,
                                        result.ResultData.ToString()));
                            }
                            // Returning here keeps both the second check and the action from
                            // running after the failure response.
                            return;
                        }

                    }
                    catch (System.Exception ex) {
                        toThrow = ex;
                    }

                    // An exception from the check is logged in full but only its message goes back
                    // to the client, and the request stops.
                    if (toThrow != null) {
                        new LogHook<MetaCodes>(MetaCodes.CheckPermissionException,
                            toThrow.ToString()).Error();
                        await context.ResponseDataAsync(
                              new ErrorResult<MetaCodes>(MetaCodes.CheckPermissionException,
                                                               toThrow.Message));
                        return;
                    }
                }

                //查找指定类型的权限验证服务
                UserPermissionCheckAttribute? usrPermChkAttr = context.GetActionMethodAttribute<UserPermissionCheckAttribute>();
                // This runs even when the first check passed, so an action can add its own check
                // on top; without the attribute, only the first check applies.
                if (usrPermChkAttr != null) {
                    // The service type comes from the attribute; a resolved object that does not
                    // implement the permission interface is silently ignored.
                    object? symSvc = ServicesContainer.GetService(usrPermChkAttr.CheckServiceType);

                    if (symSvc is Security.IUserPermissionCheckService) {

                        System.Exception? toThrow = null;
                        try {
                            // Same handling as the first check: a null or successful result
                            // passes, a failure answers with ResultData, and an exception is
                            // logged and its message returned.
                            var result = await ((Security.IUserPermissionCheckService)symSvc).CheckAsync(context);

                            // 暂时不支持实现类接口处理失败时的情况
                            if (result != null &&
                                result.Success == false) {

                                if (result.ResultData is IResponseResult) {
                                    await context.ResponseDataAsync((IResponseResult)result.ResultData);
                                }
                                else {
                                    await context.ResponseDataAsync(new ErrorResult<MetaCodes>(MetaCodes.CheckPermissionFailure,
                                            result.ResultData.ToString()));
                                }
                                return;
                            }

                        }
                        catch (System.Exception ex) {
                            toThrow = ex;
                        }

                        if (toThrow != null) {
                            new LogHook<MetaCodes>(MetaCodes.CheckPermissionException,
                                                                toThrow.ToString()).Error();
                            await context.ResponseDataAsync(
                                               new ErrorResult<MetaCodes>(MetaCodes.CheckPermissionException,
                                                                toThrow.Message));
                            return;
                        }
                    }
                }
            }

            // Reached when no check is required, or when every check that ran passed.
            await this._next.Invoke(context);
        }
    }
}
