namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// Saas商户用户
    /// </summary>
    public interface IMerchantUser
    {
        /// <summary>
        /// ID
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// Key
        /// </summary>
        /// <value></value>
        string Key { get; set; }

        /// <summary>
        /// 所属的商户Key
        /// </summary>
        string OwnerMerchKey { get; set; }

        /// <summary>
        /// 用户会员Id
        /// </summary>
        long MemberId { get; set; }

        /// <summary>
        /// 用户角色
        /// </summary>
        long RoleId { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        string NickName { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        string Avatar { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        string MobileNo { get; set; }

        /// <summary>
        /// 是否是商户的创始人
        /// <para>会自动绑定最高权限的|管理角色</para>
        /// </summary>
        bool IsFounder { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        MerchUserStatus Status { get; set; }
    }
}
