using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Security
{
    /// <summary>
    /// API鉴权服务
    /// </summary>
    public interface IAppApiAuthorizationCheckService : IService
    {
        /// <summary>
        /// 检查API调用权限
        /// </summary>
        /// <param name="context">上下文</param>
        /// <returns>检查结果</returns>
        AppAuthorizationCheckResult Check(HttpContext context);
    }
}
