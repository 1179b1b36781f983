/*
 * Describes a merchant's admin user as a fully settable record. ISessionMerchUser also carries
 * OwnerMerchKey, but holds IsFounder and Status as ints rather than bool and enum.
 */
namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// SAAS平台商户管理用户的的请求方的接口终端信息接口
    /// </summary>
    public interface IMerchantUser
    {
        long Id { get; set; }
        string Key { get; set; }
        string OwnerMerchKey { get; set; }
        long MemberId { get; set; }
        long RoleId { get; set; }
        string NickName { get; set; }
        string Avatar { get; set; }
        string MobileNo { get; set; }
        bool IsFounder { get; set; }
        MerchUserStatus Status { get; set; }
    }
}
