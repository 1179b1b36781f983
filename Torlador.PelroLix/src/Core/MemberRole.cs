using Torlador.Melbetro.SAAS;

namespace Torlador.PelroLix.Core
{
    /// <summary>
    /// 商户开放平台用户
    /// </summary>
    public enum MemberRole
    {
        /// <summary>
        /// 成员用户
        /// </summary>
        Member = 0b000000,
        /// <summary>
        /// 商户
        /// </summary>
        Merchant = 0b000001,
        /// <summary>
        /// 作家
        /// </summary>
        Author = 0b000010,
        /// <summary>
        /// 合作伙伴
        /// </summary>
        Partner = 0b000100,
        /// <summary>
        /// 代言人
        /// </summary>
        Agent = 0b001000
    }

}
