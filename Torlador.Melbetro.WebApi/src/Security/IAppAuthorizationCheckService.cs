using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Security
{
    /// <summary>
    /// 应用中心鉴权接口
    /// </summary>
    public interface IAppAuthorizationCheckService : IService
    {
        /// <summary>
        /// 检查客户端token
        /// </summary>
        /// <param name="context">当前上下文</param>
        /// <returns>检查结果</returns>
        AppAuthorizationCheckResult Check(HttpContext context);
    }
}
