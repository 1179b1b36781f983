using Torlador.Melbetro.WebApi.Session;
using System.Runtime.Serialization;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// SAAS平台管理端用户登录态信息存储
    /// </summary>
    public interface ISessionAdminUser : ISessionData, ISerializable
    {
        /// <summary>
        /// 角色的标识
        /// </summary>
        long RoleId { get; set; }
        /// <summary>
        /// 当前用户的状态
        /// </summary>
        int Status { get; set; }
        /// <summary>
        /// 当前用户所在的开放平台应用标识
        /// </summary>
        string UnionAppId { get; set; }
    }
}
