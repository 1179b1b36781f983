using System.Collections.Generic;

namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// Refund record, looked up by OutRefundNo or OutTradeNo through IWxDbStorage.
    /// RefundSuccessTime is a string, while RefundTime and RefundNotifyTime are long values, so
    /// they cannot be compared or copied directly. SetRefundReturnInfo reports its outcome as a
    /// bool, with the reason in msg.
    /// </summary>
    public interface IWxRefundInfo : IPayBaseInfo
    {
        #region 退款基本信息        

        /// <summary>
        /// 用户的openid
        /// </summary>
        string OpenId { get; set; }

        /// <summary>
        /// 商户退款单号
        /// </summary>
        string OutRefundNo { get; set; }

        /// <summary>
        /// 商户订单号
        /// </summary>
        string OutTradeNo { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        int RefundFee { get; set; }

        /// <summary>
        /// 退款随机串
        /// </summary>
        string RefundNonceStr { get; set; }

        /// <summary>
        /// 退款结果通知
        /// </summary>
        long RefundNotifyTime { get; set; }

        /// <summary>
        /// 退款回调URL
        /// </summary>
        string RefundNotifyUrl { get; set; }

        /// <summary>
        /// 退款结果通知Xml
        /// </summary>
        string RefundNotifyXml { get; set; }

        /// <summary>
        /// 退款查询URL
        /// </summary>
        string RefundQueryUrl { get; set; }

        /// <summary>
        /// 退款原因
        /// </summary>
        string RefundRemark { get; set; }

        /// <summary>
        /// 退款状态(0：处理中，1：成功，2：失败）
        /// </summary>
        int RefundStatus { get; set; }

        /// <summary>
        /// 退款成功时间
        /// </summary>
        string RefundSuccessTime { get; set; }

        /// <summary>
        /// 退款时间戳
        /// </summary>
        long RefundTime { get; set; }

        /// <summary>
        /// 退款URL
        /// </summary>
        string RefundUrl { get; set; }

        /// <summary>
        /// 签名类型
        /// </summary>
        string SignType { get; }

        /// <summary>
        /// 订单总金额
        /// </summary>
        int TotalFee { get; set; }

        /// <summary>
        /// 微信订单号
        /// </summary>
        string TransactionId { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// 设置退款回应信息
        /// </summary>
        /// <param name="repXml"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        bool SetRefundReturnInfo(string repXml, out string msg);
        /// <summary>
        /// 获取退款字符串
        /// </summary>
        /// <returns></returns>
        string GetRefundPostData();


        /// <summary>
        /// Takes the parameter set to sign as a dictionary, the same way GetPrepaySign does on
        /// IWxPayInfo.
        /// </summary>
        string GetRefundSign(Dictionary<string, string> param);

        #endregion
    }
}
