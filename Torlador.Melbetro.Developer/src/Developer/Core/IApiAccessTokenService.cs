using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
namespace Torlador.Melbetro.Developer.Core
{
    /// <summary>
    /// 访问令牌服务
    /// </summary>
    interface IApiAccessTokenService : IAccessTokenService, IService
    {
        /// <summary>
        /// 获取接口访问令牌
        /// </summary>
        /// <param name="requestUrl">请求地址</param>
        /// <param name="clientId">客户端Id</param>
        /// <param name="clientIp">客户端IP地址</param>
        /// <returns>接口访问令牌</returns>
        Models.AccessToken GetAccessToken(string requestUrl, string clientId, string clientIp);


        /// <summary>
        /// 获取接口访问令牌
        /// </summary>
        /// <param name="auhorizationUrlPattner">请求地址</param>
        /// <param name="authoirzationToClientId">客户端Id</param>
        /// <param name="authoirzationToClientIp">客户端IP地址</param>
        /// <param name="expireAt">令牌有效的小时数</param>
        /// <param name="fromAccessToken">来源</param>
        Models.AccessToken NewAccessToken(string auhorizationUrlPattner, string authoirzationToClientId, string authoirzationToClientIp, long expireAt, string fromAccessToken="", int maxCount=0);
    }
}
