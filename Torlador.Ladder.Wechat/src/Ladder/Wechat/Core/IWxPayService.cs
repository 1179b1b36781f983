using System.Security.Cryptography;

using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Ladder;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Log;

using Torlador.Hermes.Wechat;

namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// GetWxAppPaySign and GetWxJsApiPaySign each have three overloads: one takes PaySignArgs, one
    /// takes openId and a trade number, and one takes every field explicitly. The two-string and
    /// ten-argument overloads are mostly consecutive strings, so swapped arguments still compile.
    /// GetWechatConfig here takes an appId. IWxDbStorage instead separates GetWechatConfig(key)
    /// from GetWechatConfigByAppId. Refund takes the certificate file and password on each call and
    /// reports success only as a bool.
    /// </summary>
    public interface IWxPayService : IPayServiceBase, IService
    {
        /// <summary>
        /// 获取微信公众号签名配置
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        IWechatConfig GetWechatConfig(string appId);

        #region 生成支付签名－APP端 
        /// <summary>
        /// 获取微信小程序支付签名
        /// </summary>
        /// <param name="signArgs">上下文</param>
        /// <returns></returns>
        object GetWxAppPaySign(PaySignArgs signArgs);

        /// <summary>
        /// 获取微信小程序支付签名
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="outTtradeNo"></param>
        /// <returns></returns>
        object GetWxAppPaySign(string openId, string outTtradeNo);

        /// <summary>
        /// 获取微信小程序支付签名
        /// </summary>
        /// <param name="merchId"></param>
        /// <param name="payKey"></param>
        /// <param name="appId"></param>
        /// <param name="openId"></param>
        /// <param name="outTtradeNo"></param>
        /// <param name="totalFee"></param>
        /// <param name="body"></param>
        /// <param name="notifyUrl"></param>
        /// <param name="attach"></param>
        /// <param name="clientIp"></param>
        /// <returns></returns>
        object GetWxAppPaySign(string merchId, string payKey, string appId, string openId, string outTtradeNo, int totalFee,string body, string notifyUrl, string attach, string clientIp);

        #endregion
        #region 生成支付签名－JS端
        /// <summary>
        /// 获取微信公众号支付预备签名
        /// </summary>
        /// <param name="signArgs"></param>
        /// <returns></returns>
        object GetWxJsApiPaySign(PaySignArgs signArgs);

        /// <summary>
        /// 获取微信公众号支付预备签名
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="outTtradeNo"></param>
        /// <returns></returns>
        object GetWxJsApiPaySign(string openId, string outTtradeNo);

        /// <summary>
        /// 获取微信公众号支付预备签名
        /// </summary>
        /// <param name="merchId"></param>
        /// <param name="payKey"></param>
        /// <param name="appId"></param>
        /// <param name="openId"></param>
        /// <param name="outTradeNo"></param>
        /// <param name="totalFee"></param>
        /// <param name="body"></param>
        /// <param name="notifyUrl"></param>
        /// <param name="attach"></param>
        /// <param name="clientIp"></param>
        /// <returns></returns>
        object GetWxJsApiPaySign(string merchId, string payKey, string appId, string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp);

        #endregion
        #region 验证支付通知
        /// <summary>
        /// 获取微信支付结果通知
        /// </summary>
        /// <param name="notifyXml"></param>
        /// <returns></returns>
        PayNotifyInfo GetPayNotifyInfo(string notifyXml);
        #endregion

        #region 订单退款相关

        /// <summary>
        /// 订单退款
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="outTtradeNo"></param>
        /// <param name="outRefundNo"></param>
        /// <param name="refund_fee"></param>
        /// <param name="reason"></param>
        /// <param name="notifyUrl"></param>
        /// <param name="certFile"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        bool Refund(string openId, string outTtradeNo, string outRefundNo, int refund_fee, string reason, string notifyUrl, string certFile, string password);

        /// <summary>
        /// 获取微信退款结果通知（APP）
        /// </summary>
        /// <param name="notifyXml"></param>
        /// <returns></returns>
        RefundNotifyInfo GetRefundNotifyInfo(string notifyXml);
        #endregion

    }
}
