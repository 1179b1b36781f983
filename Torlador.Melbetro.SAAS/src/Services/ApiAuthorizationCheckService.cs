/*
 * Decides whether an HTTP request is authorized. It reads an access token and a host id from the
 * request, adds the URL, client IP and client id, and hands all five to
 * IAccessTokenService.CheckAccessToken. A missing token parameter or an unresolvable token service
 * yields a failed result without running that check. Otherwise the service's boolean becomes the
 * result, with a null message.
 */
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;
using System.Linq;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// ApiAuthorizationCheckService
    /// </summary>
    public class ApiAuthorizationCheckService : BaseService, IApiAuthorizationCheckService
    {
        /// <summary>
        /// 生存类型
        /// </summary>
        public override ServiceLifeScope LifeScope
        {
            get { return ServiceLifeScope.Transient; }
        }

        /// <summary>
        /// ApiAuthorizationCheckService
        /// </summary>
        public ApiAuthorizationCheckService()
            : base(false)
        {

        }

        /// <summary>
        /// 授权检测
        /// </summary>
        /// <param name="accessTokenMember">accesstoken请求参数名</param>
        /// <param name="hostIdMember">请求对象Id</param>
        /// <param name="context"></param>
        /// <returns></returns>
        public AuthorizationCheckResult Check(HttpContext context, string accessTokenMember = "accessToken", string hostIdMember = "browserId")
        {
            string accessToken = "";
            string hostId = "";
            // The token parameter is mandatory: without it the check fails at once with a message.
            // When the query repeats the name, only the first value is used.
            if (context.Request.Query.ContainsKey(accessTokenMember))
                accessToken = context.Request.Query[accessTokenMember].ToArray()[0];
            else
                return new AuthorizationCheckResult(false, "未设置参数accessToken");
            if (context.Request.Query.ContainsKey(hostIdMember))
                hostId = context.Request.Query[hostIdMember].ToArray()[0];
            // The route value is a fallback, used only when the query gave no host id or an empty
            // one. hostId stays "" when neither source has it. Example: with hostIdMember
            // "browserId" and a route /x/{browserId}, a request to /x/42 gives hostId "42".
            if (string.IsNullOrEmpty(hostId) && context.Request.RouteValues.ContainsKey(hostIdMember))
                hostId = context.Request.RouteValues[hostIdMember].ToString();//用于接口设计时，将客户端Id直接设计在路由中而不是单独的参数

            var url = context.Request.Url();
            var clientIp = context.Request.GetClientIp();
            string clientId = context.GetRequestClientId();

            // If IAccessTokenService cannot be resolved, the failure is logged as ServiceNotExists
            // and the request is denied with a null message.
            var ats = this.GetService<IAccessTokenService>();
            if (ats == null)
            {
                new LogHook<ResultCode>(ResultCode.ServiceNotExists, "IAccessTokenService").Error();
                return new AuthorizationCheckResult(false, null);
            }

            // The token is judged against the URL, client id, client IP and host id together; an
            // empty hostId is passed as "".
            bool result = ats.CheckAccessToken(accessToken, url, clientId, clientIp, hostId);

            return new AuthorizationCheckResult(result, null);
        }

        /// <summary>
        /// Reports no monitoring data for this service.
        /// </summary>
        public override IMonitorInfo GetMonitorInfo() => null;
    }
}
