using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// Saas平台会员接口信息请求终端
    /// </summary>
    public interface IMemberTerminal : ISAASRequestTerminal
    {
        /// <summary>
        /// 返回会员Key
        /// </summary>
        string MemberKey { get; }
        /// <summary>
        /// 返回会员标识
        /// </summary>
        long MemberId { get; }
        /// <summary>
        /// 返回会员基本型
        /// </summary>
        IMember Member { get; }
        /// <summary>
        /// 返回会员所在的商户
        /// </summary>
        IMerchant Merchant { get; }
    }
}
