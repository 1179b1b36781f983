using Torlador.Melbetro.WebApi.Session;
using System.Runtime.Serialization;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// SAAS平台会员的登录态信息
    /// </summary>
    public interface ISessionMember : ISessionData, ISerializable
    {
        /// <summary>
        /// 当前会员所属的商户的Key
        /// </summary>
        string MerchKey { get; }
        /// <summary>
        /// 当前会员的OpenId
        /// </summary>
        string OpenId { get; }
        /// <summary>
        /// 是否为黑会员
        /// </summary>
        int IsBlack { get; }
        /// <summary>
        /// 当前会员的状态
        /// </summary>
        int Status { get; }
        /// <summary>
        /// 当前用户所在的开放平台应用标识
        /// </summary>
        string UnionAppId { get; set; }
    }
}
