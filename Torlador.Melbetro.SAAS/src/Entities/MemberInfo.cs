namespace Torlador.Melbetro.SAAS.Entities
{
    /// <summary>
    /// A member as read from the Global SDK host (filled by CloneObject, property by property).
    /// </summary>
    public class MemberInfo : IMember
    {
        public long Id { get; set; }
        public string Key { get; set; }
        public long MerchId { get; set; }
        public string MemberNo { get; set; }
        public string NickName { get; set; }
        public string Avatar { get; set; }
        public GenderType Gender { get; set; }
        public string WxOpenId { get; set; }
        public string WxUnionId { get; set; }
        public int Level { get; set; }
        public long GroupId { get; set; }
        public int Status { get; set; }
        public decimal CreditMoney { get; set; }
        public decimal CreditPoint { get; set; }
        public bool IsBlack { get; set; }
        public bool IsNew { get; set; }
        public string LastIp { get; set; }
        public long LastTime { get; set; }
        public string FromAppId { get; set; }
        public string FromClient { get; set; }
        public string FromIp { get; set; }
        public string FromRemark { get; set; }
    }
}
