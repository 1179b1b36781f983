namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// These are the credentials shared by pay and refund records. Both IWxPayInfo and
    /// IWxRefundInfo extend this interface.
    /// </summary>
    public interface IPayBaseInfo
    {
        /// <summary>
        /// 微信分配的公众账号ID
        /// </summary>
        string AppId { get; set; }

        /// <summary>
        /// 微信分配的商户号
        /// </summary>
        string MerchId { get; set; }

        /// <summary>
        /// 微信商户Key
        /// </summary>
        string PayKey { get; set; }
    }
}
