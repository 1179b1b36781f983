using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.SAAS.Session
{
    /// <summary>
    /// 商户端用户会话
    /// </summary>
    public interface ISessionMerchUser : ISessionData
    {
        /// <summary>
        /// （商户端）所属商户编码
        /// </summary>
        string OwnerMerchKey { get; }

        /// <summary>
        /// 关联商户员工编码（MemberKey）
        /// </summary>
        string MemberKey { get; }


        /// <summary>
        /// 是否为创始人
        /// </summary>
        int IsFounder { get; }

        /// <summary>
        /// 账号启用状态
        /// </summary>
        int Status { get; }
    }
}
