using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.UnionApp;


namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 任务服务的SDK接口
    /// <para>
    /// 依赖于任务服务端响应的任务执行器</para>
    /// </summary>
    public interface IMissionSDKService : IService
    {
        /// <summary>
        /// Returns null when no admin user has the given key.
        /// </summary>
        Task<IAdminUser?> GetAdminUserAsync(string key);

        /// <summary>
        /// 任务服务对应用的检查
        /// </summary>
        /// <param name="authorization"></param>
        /// <returns></returns>
        IUnionApp? CheckUnionAppAuthorization(IAuthorizationInfo authorization);
    }
}
