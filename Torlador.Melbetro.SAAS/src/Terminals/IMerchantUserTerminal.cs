using Torlador.Melbetro.Core;
using Torlador.Melbetro.SAAS.Session;

namespace Torlador.Melbetro.SAAS.Terminals
{
    /// <summary>
    /// 商户端终端
    /// </summary>
    public interface IMerchantUserTerminal : ISessionRequestTerminal
    {
        /// <summary>
        /// 商户端用户会话
        /// </summary>
        ISessionMerchUser MerchantUser { get; }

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
