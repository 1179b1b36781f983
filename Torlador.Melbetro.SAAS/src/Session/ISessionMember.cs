using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.SAAS.Session
{
    /// <summary>
    /// 手机客户端用户会话信息
    /// </summary>
    public interface ISessionMember : ISessionData
    {
        /// <summary>
        /// 企业标识
        /// </summary>
        string MerchKey { get; }

        /// <summary>
        /// 用户公开ID
        /// </summary>
        string OpenId { get; }


        /// <summary>
        /// 黑名单标识
        /// </summary>
        int IsBlack { get; }

        /// <summary>
        /// 账号状态
        /// </summary>
        int Status { get; }

        /// <summary>
        /// UnionAppId
        /// </summary>
        string UnionAppId { set; get; }
    }
}
