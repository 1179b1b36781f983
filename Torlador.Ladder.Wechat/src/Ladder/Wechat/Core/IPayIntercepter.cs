using System;
using System.Security.Cryptography;

using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Ladder;
using Torlador.Melbetro.Web.Core;

namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// Hooks into the payment flow. The two sign-args methods take the same inputs: one serves
    /// public-account JS pay and the other serves mini-program pay. The notify callbacks receive
    /// only identifiers and a time, not the notification body.
    /// </summary>
    public interface IPayIntercepter : IService
    {
        /// <summary>
        /// 获取微信公众号支付所需参数
        /// </summary>
        /// <param name="session"></param>
        /// <param name="orderSn"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        PaySignArgs GetWxJsPaySignArgs(ISession session, string orderSn, IWechatConfig config);

        /// <summary>
        /// 获取微信小程序支付所需参数
        /// </summary>
        /// <param name="session"></param>
        /// <param name="orderSn"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        PaySignArgs GetWxAppPaySignArgs(ISession session, string orderSn, IWechatConfig config);

        /// <summary>
        /// 支付回调
        /// </summary>
        /// <param name="orderSn"></param>
        /// <param name="transactionId"></param>
        /// <param name="payChannel"></param>
        void OnPayNotify(string orderSn, string transactionId, PayChannelType payChannel);

        /// <summary>
        /// 退款回调
        /// </summary>
        /// <param name="refundSn"></param>
        /// <param name="dateTime"></param>
        void OnRefundNotify(string refundSn, DateTime dateTime);
    }
}
