/*
 * Supplies the framework's source-IP check with the IP bindings allowed for the current request.
 * It always returns a new empty array and never reads the context. The service is registered as a
 * singleton and reports no monitoring data.
 */
using Torlador.Melbetro.Attributes;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Extensions;
using Torlador.Melbetro.SAAS.Session;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Security;

using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.ORM;
using Microsoft.AspNetCore.Mvc.Controllers;

namespace Torlador.Melbetro.SAAS.Services
{
    /// <summary>
    /// 接口访问源IP检查
    /// </summary>
    public class RequestSourceIpCheckService : BaseService, IRequestSourceIpCheckService
    {
        /// <summary>
        /// 生命周期，单例、瞬态、局部
        /// </summary>
        public override ServiceLifeScope LifeScope { get { return ServiceLifeScope.Singleton; } }
        /// <summary>
        /// 构造方法
        /// </summary>
        public RequestSourceIpCheckService():base(false) { }
        /// <summary>
        /// Returns null, so this service supplies no monitoring information.
        /// </summary>
        public override IMonitorInfo GetMonitorInfo() => null;

        /// <summary>
        /// 获取某接口操作有权限访问的源IP列表
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public IApiSourceIpBind[]? GetIpList(HttpContext context)
        {
            // An empty, non-null array is returned for every request, so callers receive no
            // bindings and have nothing to iterate.
            return new IApiSourceIpBind[] { };
        }
    }
}
