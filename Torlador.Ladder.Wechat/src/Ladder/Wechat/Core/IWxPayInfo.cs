using System.Collections.Generic;

using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Ladder;

namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// Unified-order record for one payment. SignType, TimeStamp and TradeType have no setter here,
    /// so only the implementation fills them. TotalFee is an integer in fen: for example, 12.50
    /// yuan is stored as 1250.
    /// </summary>
    public interface IWxPayInfo : IPayBaseInfo
    {
        #region 下单基本信息        

        /// <summary>
        /// 自定义数据
        /// </summary>
        string Attach { get; set; }

        /// <summary>
        /// 商品描述
        /// </summary>
        string Body { get; set; }

        /// <summary>
        /// 终端IP
        /// </summary>
        string ClientIp { get; set; }

        /// <summary>
        /// OAuth2.0 SNSAPI
        /// </summary>
        string GrantType { get; set; }

        /// <summary>
        /// 支付授权来源页
        /// </summary>
        string LoginUrl { get; set; }

        /// <summary>
        /// 随机字符串，不长于32位
        /// </summary>
        string NonceStr { get; set; }

        /// <summary>
        /// 签名 结合上述所有参数生成
        /// </summary>
        string PrepaySign { get; set; }

        /// <summary>
        /// 异步接收微信支付结果通知
        /// </summary>
        string NotifyUrl { get; set; }

        /// <summary>
        /// 签名类型 MD5 或者 HMAC-SHA256
        /// </summary>
        string SignType { get; }

        /// <summary>
        /// 时间戳 签名生成后以字符串形式存入
        /// </summary>
        string TimeStamp { get; }

        /// <summary>
        /// 商品总金额，单位为分
        /// </summary>
        int TotalFee { get; set; }

        /// <summary>
        /// 退款总金额
        /// </summary>
        int TotalRefundFee { get; set; }

        /// <summary>
        /// 交易类型 JsApi
        /// </summary>
        string TradeType { get; }

        /// <summary>
        /// 商户订单号 更新订单状态是确认该订单对应的商户订单号
        /// </summary>
        string OutTradeNo { get; set; }

        /// <summary>
        /// 微信返回的订单号
        /// </summary>
        string TransactionId { get; set; }

        /// <summary>
        /// 用户的openid
        /// </summary>
        string OpenId { get; set; }

        /// <summary>
        /// 发起定单请求的路径
        /// </summary>
        string OrderUrl { get; set; }

        /// <summary>
        /// 支付通知请求来源页
        /// </summary>
        string NotifyXml { get; set; }

        /// <summary>
        /// 支付通知返回时间
        /// </summary>
        long NotifyTime { get; set; }

        /// <summary>
        /// 预支付Xml
        /// </summary>
        string PrepayIdXml { get; set; }

        /// <summary>
        /// 预支付ID
        /// </summary>
        string PrepayId { get; set; }

        /// <summary>
        /// 预支付成功
        /// </summary>
        bool PrepayIdSuccess { get; set; }

        /// <summary>
        /// 查询支付结果URL
        /// </summary>
        string QueryUrl { get; set; }

        /// <summary>
        /// 秘钥
        /// </summary>
        string Secret { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// 设置预支付ID
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="prepayId"></param>
        void SetPrepayId(string xml, string prepayId);

        /// <summary>
        /// 票据签名
        /// </summary>
        object GetAppPaySign();

        /// <summary>
        /// 设置支付结果通知结果
        /// </summary>
        /// <param name="data"></param>
        void SetPayNotify(PayNotifyInfo data);

        /// <summary>
        /// Returns the prepay request body as a string, built from the fields above.
        /// </summary>
        string GetPrepayPostData();

        /// <summary>
        /// Signs the given parameter dictionary, so the result changes with every entry passed in.
        /// </summary>
        string GetPrepaySign(Dictionary<string, string> param);
        #endregion
    }

   
}
