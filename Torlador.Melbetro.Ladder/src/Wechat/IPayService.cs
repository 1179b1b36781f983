/*
 * WeChat Pay contract: builds pay-sign data for app and JSAPI payments, reads payment and refund
 * notification XML, and submits refunds.
 */
using Torlador.Melbetro.Ladder.Core;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// 微信支付的生成和签名
    /// </summary>
    public interface IPayService : IPayServiceBase
    {


        #region 预支付
        /// <summary>
        /// Each overload adds inputs over the previous one: order keys only, then full order
        /// details, then an explicit appId, then merchant id and pay key; the result is typed
        /// object.
        /// </summary>
        object GetWxAppPaySign(string openId,string outTtradeNo);
        object GetWxAppPaySign(string openId, string outTtradeNo, int totalFee,string body,string notifyUrl,string attach,string clientIp);
        object GetWxAppPaySign(string appId,string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp);
        object GetWxAppPaySign(string merchId,string payKey,string appId,string openId, string outTtradeNo,int totalFee, string body, string notifyUrl, string attach, string clientIp);

        /// <summary>
        /// Uses the same four-step overload pattern as GetWxAppPaySign, applied to JSAPI payments.
        /// </summary>
        object GetWxJsApiPaySign(string openId, string outTtradeNo);
        object GetWxJsApiPaySign(string openId, string outTtradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp);
        object GetWxJsApiPaySign(string appId,string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp);
        object GetWxJsApiPaySign(string merchId, string payKey,string appId, string openId, string outTradeNo,int totalFee, string body, string notifyUrl, string attach, string clientIp);
        #endregion

        #region 支付通知
        /// <summary>
        /// Takes the raw notification XML body and returns it as a PayNotifyInfo.
        /// </summary>
        PayNotifyInfo SetPayNotifyInfo(string notifyXml);
        #endregion

        #region 退款
        /// <summary>
        /// Fees are int values, the certificate file and its password are passed on every call, and
        /// the outcome is only a bool.
        /// </summary>
        bool Refund(string openId,string outTtradeNo, string outRefundNo, int refund_fee, string reason, string notifyUrl,string certFile,string password);
        #endregion

        #region 退款通知
        /// <summary>
        /// Takes the raw refund notification XML and returns it as a RefundNotifyInfo.
        /// </summary>
        RefundNotifyInfo SetRefundNotifyInfo(string notifyXml);
        #endregion



    }
}
