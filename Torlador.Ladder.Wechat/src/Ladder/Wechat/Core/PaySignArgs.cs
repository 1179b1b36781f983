namespace Torlador.Ladder.Wechat.Core
{

    /// <summary>
    /// 支付签名参数
    /// </summary>
    public class PaySignArgs
    {
        /// <summary>
        /// 应用Id
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// 付款者账户
        /// </summary>
        public string OpenId { get; set; }

        /// <summary>
        /// 商家ID
        /// </summary>
        public string MerchId { get; set; }

        /// <summary>
        /// 商户密钥(如需退款请保管好密钥)
        /// </summary>
        public string PayKey { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public string OrderSn { get; set; }

        /// <summary>
        /// 总费用
        /// </summary>
        public int TotalFee { get; set; }

        /// <summary>
        /// 产品描述
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 异步通知url
        /// </summary>
        public string NotifyUrl { get; set; }

        /// <summary>
        /// 附带参数
        /// </summary>
        public string Attach { get; set; }

        /// <summary>
        /// 客户端Ip
        /// </summary>
        public string ClientIp { get; set; }

        /// <summary>
        /// 订单是否存在
        /// </summary>
        public bool OrderExists { get; set; }

        /// <summary>
        /// 订单是否已支付
        /// </summary>
        public bool IsPayed { get; set; }
    }
}
