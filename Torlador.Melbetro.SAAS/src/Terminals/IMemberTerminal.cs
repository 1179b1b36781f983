using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Session;

namespace Torlador.Melbetro.SAAS.Terminals
{
    /// <summary>
    /// 手机客户端终端
    /// </summary>
    public interface IMemberTerminal : ISessionRequestTerminal
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        string MemberKey { get; }


        /// <summary>
        /// 用户Id
        /// </summary>
        long MemberId { get; }

        /// <summary>
        /// 手机客户端用户会话
        /// </summary>
        ISessionMember Member { get; }

        /// <summary>
        /// 商户信息
        /// </summary>
        IMerchant Merchant { get; }

        /// <summary>
        /// 商户标识
        /// </summary>
        long MerchantId { get; }

        /// <summary>
        /// 所属商户
        /// </summary>
        string MerchantName { get; }
    }
}
