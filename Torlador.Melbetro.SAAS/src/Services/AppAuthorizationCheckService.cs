/*
 * Checks the application authorization carried by a SaaS open-API request. Check runs its tests in
 * a fixed order: missing header, unparsable authorization, failed app lookup, closed app, adapter
 * cache refusal, missing expiry and past expiry. At the first test that fails it returns a failed
 * result with the matching ResultCode, and it returns success with an empty payload only when all
 * of them pass. The singleton keeps no per-request state and reads everything from the HttpContext
 * it is given.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;
using System;
using Torlador.Melbetro.SAAS.UnionApp;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// 应用授权检查服务
    /// </summary>
    public class AppAuthorizationCheckService : BaseService, IAppAuthorizationCheckService
    {
        /// <summary>
        /// 服务生命类型
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// 构造方法
        /// </summary>
        public AppAuthorizationCheckService() : base(false)
        {
        }

        /// <summary>
        /// 检查SaaSOpenApi请求HttpContext中应用授权信息是否合法
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public AppAuthorizationCheckResult Check(HttpContext context)
        {
            // An absent or empty header is reported separately from a header that is present but
            // cannot be turned into an authorization object below.
            if (string.IsNullOrEmpty(context.Request.GetAuthorization()))
            {
                return new AppAuthorizationCheckResult(
                    false,
                    new ErrorResult<ResultCode>(
                        ResultCode.RequestNoAuthorization,
                        context.Request.GetClientIp(),
                        context.Request.Url()
                        )
                    );
            }
            var authorization = context.GetCurrentAuthorization();
            if (authorization == null)
            {//非法授权信息
                return new AppAuthorizationCheckResult(
                    false,
                    new ErrorResult<ResultCode>(
                        ResultCode.IllegalAuthorization,
                        context.Request.GetClientIp(),
                        context.Request.Url())
                    );
            }
            IUnionApp app=null;
            // A lookup exception is logged and swallowed, which leaves app null, so the caller
            // gets a not-found result instead of an exception.
            try
            {
                app = context.GetCurrentUnionApp();//根据授权信息中的clientId获取联合应用
            }
            catch (Exception ex)
            {
                LogError(ResultCode.GetAppException,ex.ToString());
            }

            if (app == null)
            {//授权中的应用不存在
                // authorization is known to be non-null here, so its ClientId can identify the
                // missing app in the error.
                return new AppAuthorizationCheckResult(
                    false,
                    new ErrorResult<ResultCode>(
                        ResultCode.UnionAppNotFoundByAuthorization,
                        authorization.ClientId)
                    );
            }
            if (app.IsClosed)
            {//当前联合应用已被关闭，未续费
                return new AppAuthorizationCheckResult(
                    false,
                    new ErrorResult<ResultCode>(
                        ResultCode.UnionAppIsClosed,
                        authorization.ClientId)
                    );
            }
            var service = GetService<ISAASAdapterService>();
            // This is reached only for an app that exists and is open. The adapter decides from
            // its cache whether this app, this authorization and this client info match.
            if (!service.CheckUnionAppAuthorizationFromCache(app, authorization, context.Request.GetClientInfo()))
            {//未授权
                return new AppAuthorizationCheckResult(
                    false,
                    new ErrorResult<ResultCode>(
                        ResultCode.UnionAppNotAuthorized,
                        context.Request.GetClientIp(),
                        context.Request.Url()

                        )
                    );
            }
            // Zero means no expiry was set. It is rejected here with its own code so that it never
            // reaches the expiry comparison below.
            if (app.ExpireAt == 0)
            {//未设置授权到期
                return new AppAuthorizationCheckResult(
                    false,
                    new ErrorResult<ResultCode>(
                        ResultCode.UnionAppNoExpireDate,
                        app.UnionAppId)
                    );
            }
            // ExpireAt is compared with the current local time converted by ToShortTimeStamp, so
            // both must use the same timestamp unit. A value equal to the current timestamp still
            // passes, because only strictly earlier values count as expired.
            if (app.ExpireAt < DateTime.Now.ToShortTimeStamp())
            {//授权已过期
                return new AppAuthorizationCheckResult(
                    false,
                    new ErrorResult<ResultCode>(
                        ResultCode.UnionAppAuthorizationExpired,
                        app.UnionAppId,
                        app.ExpireAt.ToString("yyyy-MM-dd")
                        )
                    );
            }
            return new AppAuthorizationCheckResult(true, new { });//成功
        }

        /// <summary>
        /// 获取监视信息
        /// </summary>
        /// <returns></returns>
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
