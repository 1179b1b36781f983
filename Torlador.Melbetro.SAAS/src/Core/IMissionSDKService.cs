using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Entities;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 管理端服务接口定义
    /// </summary>
    public interface IMissionSDKService : IService
    {
        /// <summary>
        /// 根据OpenId获取用户信息
        /// </summary>        
        /// <param name="key"></param>
        /// <returns></returns>
        Task<IAdminUser> GetAdminUser(string key);
        /// <summary>
        /// 根据授权信息检查是否平台注册的授权终端
        /// </summary>
        /// <param name="authorization">授权信息</param>
        /// <returns></returns>
        IUnionApp CheckUnionAppAuthorization(IAuthorizationInfo authorization);
    }
}
