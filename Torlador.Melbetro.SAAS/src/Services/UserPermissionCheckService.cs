/*
 * Decides whether the current request may reach its action. It first applies the rule for the
 * access level of the controller's ControllerRouteAttribute, then the per-action check of the
 * ISAASAdapterService. Admin routes need an admin session. Merchant routes need a merchant session
 * whose owner key equals the key of the merchant resolved for that user. Personal routes check
 * merchant consistency only when a member session with a merchant key exists, and OpenApi and
 * Public routes only log a warning. A failure at the level stage returns a false result with a
 * ResultCode error before the adapter check runs.
 */
using System;
using System.Linq;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.SAAS.Session;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;

using Microsoft.AspNetCore.Http;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// 用户许可检查
    /// </summary>
    public class UserPermissionCheckService : BaseService, IUserPermissionCheckService
    {
        /// <summary>
        /// 生命周期，单例、瞬态、局部
        /// </summary>
        public override ServiceLifeScope LifeScope { get { return ServiceLifeScope.Singleton; } }

        /// <summary>
        /// 构造方法
        /// </summary>
        public UserPermissionCheckService():base(false) { }

        /// <summary>
        /// 检查用户许可
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public UserPermissionCheckedResult Check(HttpContext context)
        {
            // The action's ApiServiceAttribute, its descriptor and the controller's route
            // attribute are all read from the HttpContext and are passed to the adapter check at
            // the end.
            ApiServiceAttribute serverOption = context.GetActionMethodAttribute<ApiServiceAttribute>();
            var action = context.GetControllerActionDescriptor();
            var route = context.GetActionControllerAttribute<ControllerRouteAttribute>();
            // The adapter is resolved on every call rather than being held in a field.
            var _apiAdapter = GetService<ISAASAdapterService>();
            //访问层级检查
            switch (route.AccessLevel)
            {
                case ApiAccessLevel.Admin:
                    {
                        // For Admin routes, only the presence of an admin session is checked.
                        SessionAdminUser? adminSession = context.GetSessionData<SessionAdminUser>();
                        if (adminSession == null)
                        {
                            return new UserPermissionCheckedResult(false, new ErrorResult<ResultCode>(ResultCode.ApiPermissionCheckFailed));
                        }
                    }
                    break;
                case ApiAccessLevel.Merchant:
                    {
                        //1、用户未登录，拒绝访问
                        SessionMerchUser? merchSession = context.GetSessionData<SessionMerchUser>();
                        // A missing session and an empty owner key both produce
                        // MerchantRegistFirst.
                        if (merchSession == null || string.IsNullOrEmpty(merchSession.OwnerMerchKey))
                        {
                            return new UserPermissionCheckedResult(false, new ErrorResult<ResultCode>(ResultCode.MerchantRegistFirst));
                        }
                        //2、获取商户账户
                        IMerchant? merchService = context.GetCurrentMerchantByMerchUser();
                        if (merchService == null)
                        {
                            // The merchant is resolved from the merchant user in the context,
                            // separately from the session data.
                            return new UserPermissionCheckedResult(false, new ErrorResult<ResultCode>(ResultCode.MerchantNotFound));
                        }
                        //3、会话用户所属商户与当前用户必须一致
                        if (merchService.Key != merchSession.OwnerMerchKey)
                        {
                            // Rejects a session whose owner key differs from the key of the
                            // merchant resolved for the current user.
                            return new UserPermissionCheckedResult(false, new ErrorResult<ResultCode>(ResultCode.SessionNotFromMerchant));
                        }
                    }
                    break;
                case ApiAccessLevel.Personal:
                    {
                        SessionMember? userSession = context.GetSessionData<SessionMember>();
                        // With no member session, or a session without a merchant key, every
                        // Personal check is skipped and the request goes straight to the adapter
                        // check.
                        if (userSession != null && !string.IsNullOrEmpty(userSession.MerchKey))
                        {
                            //检查应用身份的商户与会话的商户是否一致
                            var unionApp = context.GetCurrentUnionApp();
                            // The union app's merchant must equal the session's merchant before
                            // the merchant itself is looked up.
                            if (unionApp.MerchKey != userSession.MerchKey)
                            {
                                return new UserPermissionCheckedResult(false, new ErrorResult<ResultCode>(ResultCode.SessionNotFromUnionApp));
                            }
                            // The merchant is resolved from the union app this time, not from a
                            // merchant user.
                            IMerchant? merchService = context.GetCurrentMerchantByUnionApp();
                            if (merchService == null)
                            {
                                return new UserPermissionCheckedResult(false, new ErrorResult<ResultCode>(ResultCode.MerchantNotFound));
                            }
                            //会话用户所属商户与当前用户必须一致
                            if (merchService.Key != userSession.MerchKey)
                            {
                                // The union app's merchant key already equals the session's key at
                                // this point, so this catches a merchant resolved with a different
                                // key.
                                return new UserPermissionCheckedResult(false, new ErrorResult<ResultCode>(ResultCode.SessionNotFromMerchant));
                            }
                        }
                    }
                    break;
                case ApiAccessLevel.OpenApi:
                    // OpenApi routes are only logged, with LogPolicy.StorageEnabled, and are never
                    // rejected at this stage.
                    this.LogWarn<ResultCode>("UserPermissionCheckService_Not_Check_OpenApi", LogPolicy.StorageEnabled, ResultCode.Warn_NotImplemented, "OpenApi权限检查");
                    break;
                case ApiAccessLevel.Public:
                    // Public routes are treated like OpenApi: a warning is logged and nothing is
                    // rejected.
                    this.LogWarn<ResultCode>("UserPermissionCheckService_Not_Check_Public", LogPolicy.StorageEnabled, ResultCode.Warn_NotImplemented, "Public权限检查");
                    break;
            }

            // Any adapter result other than Allowed rejects the request. The null-forgiving
            // operator on action only silences the nullable warning and does not check anything at
            // runtime.
            if (_apiAdapter.ApiPermissionCheck(context, action!, route, serverOption) != ApiPermissionCheckResult.Allowed)
            {
                return new UserPermissionCheckedResult(false, new ErrorResult<ResultCode>(ResultCode.ApiPermissionCheckFailed));
            }
            return new UserPermissionCheckedResult(true, new SuccessResult());
        }

        public void LogError<T>(T code, params object[] args) where T : Enum
        {
            // Each argument is converted to a string with ToString before reaching base.LogError.
            // A null argument stays null, because the ! only silences the nullable warning.
            base.LogError(code,args.Select(item => { return item?.ToString()!; }).ToArray());
        }
    }
}
