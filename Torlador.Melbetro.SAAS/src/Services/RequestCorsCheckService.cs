/*
 * Answers the framework's CORS check for each request with an allowed result carrying a
 * SuccessResult with null data, whatever the request's origin. The service is registered as a
 * singleton and reports no monitoring data.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.SAAS.Session;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// Cors检查
    /// </summary>
    public class RequestCorsCheckService:BaseService, IRequestCorsCheckService
    {
        /// <summary>
        /// 生命周期，单例、瞬态、局部
        /// </summary>
        public override ServiceLifeScope LifeScope { get { return ServiceLifeScope.Singleton; } }

        /// <summary>
        /// 构造方法
        /// </summary>
        public RequestCorsCheckService():base(false) { }
        /// <summary>
        /// Returns null, so this service supplies no monitoring information.
        /// </summary>
        public override IMonitorInfo GetMonitorInfo() => null;

        /// <summary>
        /// 检查Cors，Sass应用中默认为允许所有域名请求
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public RequestCorsCheckedResult Check(HttpContext context)
        {
            // The referrer is read, but the returned result does not depend on it.
            string? reqReferer = context.Request.GetUrlReferrer();
            // Returns an allowed result for every request.
            return new RequestCorsCheckedResult(true, new SuccessResult(null));
        }
    }
}
