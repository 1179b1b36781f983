namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// Saas商户用户
    /// </summary>
    public interface IMerchant
    {
        /// <summary>
        /// ID
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// 商户Key
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// 商户号
        /// </summary>
        string MerchantNo { get; }

        /// <summary>
        /// 商户名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 品牌信息
        /// </summary>
        string Logo { get; }

        /// <summary>
        /// 商户描述
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 电话
        /// </summary>
        string Telephone { get; }

        /// <summary>
        /// 持有商户管理权限的管理员会员
        /// </summary>
        long FounderMemberId { get; }

        /// <summary>
        /// 状态
        /// </summary>
        int Status { get; }

        /// <summary>
        /// Category and Group are read-only strings with no fixed set of values here.
        /// </summary>
        string Category { get; }

        string Group { get; }
    }
}
