using Torlador.Melbetro.WebApi.Session;
using System.Runtime.Serialization;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// SAAS平台商户管理用户的登录态信息
    /// </summary>
    public interface ISessionMerchUser : ISessionData, ISerializable
    {
        /// <summary>
        /// 当前商户管理用户所属的商户Key
        /// </summary>
        string OwnerMerchKey { get; }
        /// <summary>
        /// 当前商户管理用户所属会员的Key
        /// </summary>
        string MemberKey { get; }
        /// <summary>
        /// 是否为超级管理员
        /// </summary>
        int IsFounder { get; }
        /// <summary>
        /// 当前会员的状态
        /// </summary>
        int Status { get; }
    }
}
