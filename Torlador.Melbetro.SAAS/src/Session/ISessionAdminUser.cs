using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.SAAS.Session
{
    /// <summary>
    /// 管理端用户信息
    /// </summary>
    public interface ISessionAdminUser : ISessionData
    {
        /// <summary>
        /// 用户角色
        /// </summary>
        long RoleId { set; get; }

        /// <summary>
        /// 账号状态
        /// </summary>
        int Status { set; get; }

        /// <summary>
        /// UnionAppId
        /// </summary>
        string UnionAppId { set; get; }


    }
}
