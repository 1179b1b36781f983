/*
 * Describes a platform member as a fully settable record. IGlobalSDKService.GetMember returns it
 * and IMemberTerminal.Member exposes it, so any holder of the reference can change any field.
 */
namespace Torlador.Melbetro.SAAS.Core
{
    /// <summary>
    /// 平台的Member定义
    /// </summary>
    public interface IMember
    {
        long Id { get; set; }
        string Key { get; set; }
        /// <summary>
        /// A numeric merchant id, matching the type of IMerchant.Id, while GetMember looks members
        /// up by merchant key instead.
        /// </summary>
        long MerchId { get; set; }
        string MemberNo { get; set; }
        string MobileNo { get; set; }
        string NickName { get; set; }
        string Avatar { get; set; }
        GenderType Gender { get; set; }
        string WxOpenId { get; set; }
        string WxUnionId { get; set; }
        int Level { get; set; }
        long GroupId { get; set; }
        int Status { get; set; }
        string Email { get; set; }
        string QQ { get; set; }
        string Skype { get; set; }
        /// <summary>
        /// The birth date is split into three separate ints for day, month and year, not held as
        /// one date value.
        /// </summary>
        int BirthDay { get; set; }
        int BirthMonth { get; set; }
        int BirthYear { get; set; }
        string Country { get; set; }
        string Province { get; set; }
        string City { get; set; }
        string Area { get; set; }
        decimal CreditMoney { get; set; }
        decimal CreditPoint { get; set; }
        string RealName { get; set; }
        string IdNumber { get; set; }
        /// <summary>
        /// ISessionMember carries the same flag as an int, so mapping between the two types needs a
        /// conversion.
        /// </summary>
        bool IsBlack { get; set; }
        bool IsNew { get; set; }
        string LastIp { get; set; }
        long LastTime { get; set; }
        string FromAppId { get; set; }
        string FromClient { get; set; }
        string FromIp { get; set; }
        string FromRemark { get; set; }
    }
}
