/*
 * Refund record for WeChat Pay that builds the signed XML refund request and records the gateway's
 * reply. The constructor stamps a refund time, makes a lowercase nonce and resolves the encrypt
 * service. GetRefundPostData then gathers the fields, has GetRefundSign hash them with PayKey, and
 * writes them out as XML. SetRefundReturnInfo parses the reply, moves RefundStatus to Submit on
 * success, stores the message in Remark and saves the record through IWxDbStorage. The refund and
 * query URLs start as WechatHosts.Url results and can be replaced through RefundUrl and
 * RefundQueryUrl.
 */
using Torlador.Melbetro;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.ModelProvider;
using Torlador.Ladder.Wechat.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Torlador.Ladder.Wechat.Models
{

    /// <summary>
    /// 统一支付信息
    /// </summary>
    [Table("微信支付信息表", "vx_refund_info", "id")]
    public class VxRefundInfo : PayBaseInfo, IWxRefundInfo
    {
        #region 成员变量

        /// <summary>
        /// 退款链接
        /// </summary>
        private string url_refund = WechatHosts.Url("https://api.mch.weixin.qq.com/secapi/pay/refund");
        /// <summary>
        /// 查询退款链接
        /// </summary>
        private string _url_query_refund = WechatHosts.Url("https://api.mch.weixin.qq.com/pay/refundquery");
        /// <summary>
        /// 签名方式
        /// </summary>
        private string signType = "MD5";

        /// <summary>
        /// 加密服务
        /// </summary>
        private IEncryptService encryptService;

        #endregion

        /// <summary>
        /// 提交退款账户
        /// </summary>
        public string RefundUrl
        {
            get { return url_refund; }
            set { url_refund = value; }
        }
        /// <summary>
        /// 退款通知URL
        /// </summary>
        public string RefundNotifyUrl { get; set; }
        /// <summary>
        /// 退款查询URL
        /// </summary>
        public string RefundQueryUrl
        {
            get { return this._url_query_refund; }
            set { _url_query_refund = value; }
        }

        /// <summary>
        /// openid
        /// </summary>
        public string OpenId { get; set; }

        /// <summary>
        /// 微信交易号
        /// </summary>
        public string TransactionId { get; set; }

        /// <summary>
        /// 商户订单Id
        /// </summary>
        public string OutTradeNo { get; set; }

        /// <summary>
        /// 总支付金额（单位:分）
        /// </summary>
        public int TotalFee { get; set; }

        /// <summary>
        /// 退款状态
        /// </summary>

        public RefundStatusType RefundStatus { get; set; }

        /// <summary>
        /// 退款单号
        /// </summary>
        public string OutRefundNo { get; set; }

        /// <summary>
        /// 退款金额（单位: 分）
        /// </summary>
        public int RefundFee { get; set; }

        /// <summary>
        /// 随机数
        /// </summary>
        public string RefundNonceStr { get; set; }

        /// <summary>
        /// 退款备注
        /// </summary>
        public string RefundRemark { get; set; }

        /// <summary>
        /// 退款时间
        /// </summary>
        public long RefundTime { get; set; }

        /// <summary>
        /// 退款结果通知时间
        /// </summary>
        public long RefundNotifyTime { get; set; }

        /// <summary>
        ///退款成功时间（查询退款查询时才会返回）
        /// </summary>
        public string RefundSuccessTime { get; set; }

        /// <summary>
        /// 退款结果通知Xml
        /// </summary>
        [TextType("refundnotifyxml", "RefundNotifyXml", 0, 256)]
        public string RefundNotifyXml { get; set; }

        /// <summary>
        /// 签名类型
        /// </summary>
        public string SignType
        {
            // Always MD5: there is no setter, and GetRefundSign hashes with MD5 to match.
            get { return signType; }
        }

        /// <summary>
        /// Exposes the enum as an int for IWxRefundInfo; the setter casts any int without a range
        /// check.
        /// </summary>
        int IWxRefundInfo.RefundStatus
        {
            get { return (int)RefundStatus; }
            set { RefundStatus = (RefundStatusType)value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public VxRefundInfo()
        {
            RefundTime = DateTime.Now.ToShortTimeStamp();

            // GetRandomString gives 15 characters by default, and lowercasing them means the nonce
            // that is signed and sent has only lowercase letters and digits.
            RefundNonceStr = GetRandomString().ToLower();

            // Resolved once per instance and used by GetRefundSign for hashing.
            encryptService = ServicesContainer.GetService<IEncryptService>(new EncryptService());
        }

        /// <summary>
        /// 生成退款Post数据
        /// </summary>
        /// <returns></returns>
        public string GetRefundPostData()
        {
            // Insertion order sets the element order of the XML; the signature does not depend on
            // it, because GetRefundSign sorts the keys.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic.Add("appid", AppId);
            dic.Add("mch_id", MerchId);
            dic.Add("nonce_str", RefundNonceStr);
            dic.Add("sign_type", SignType);
            dic.Add("transaction_id", TransactionId);
            dic.Add("out_refund_no", OutRefundNo);
            dic.Add("total_fee", TotalFee.ToString());
            dic.Add("refund_fee", RefundFee.ToString());
            dic.Add("refund_desc", RefundRemark);
            dic.Add("notify_url", RefundNotifyUrl);

            // The signature is computed before sign is added, so it never covers itself.
            string sign = GetRefundSign(dic);

            dic.Add("sign", sign);

            StringBuilder sb = new StringBuilder();
            try
            {
                sb.Append("<xml>");
                foreach (KeyValuePair<string, string> khv in dic)
                {
                    // Null or empty fields are left out of the XML, just as GetRefundSign skips
                    // them, so the signed fields and the sent fields agree; e.g. an empty
                    // RefundRemark means no refund_desc element at all.
                    if (khv.Value == null || khv.Value == "")
                        continue;

                    if (khv.Key == "sign")
                    {
                        // Only sign is wrapped in CDATA; every other value is written as it
                        // stands.
                        sb.Append("<" + khv.Key + "><![CDATA[" + khv.Value + "]]></" + khv.Key + ">"); // sign特殊
                    }
                    else
                    {
                        sb.Append("<" + khv.Key + ">" + khv.Value + "</" + khv.Key + ">");
                    }
                }
                sb.Append("</xml>");
            }
            catch (Exception)
            {

            }

            return sb.ToString();
        }

        /// <summary>
        /// 获取退款sign
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public string GetRefundSign(Dictionary<string, string> param)
        {
            StringBuilder sb = new StringBuilder();

            ArrayList akeys = new ArrayList(param.Keys);

            // The keys are copied and sorted so the string is built in key order, whatever order
            // the dictionary holds them in.
            akeys.Sort();

            foreach (var i in akeys)
            {
                string v = param[i.ToString()];
                if (v == null || v == "") continue;

                // Keys and values are trimmed before joining; e.g. appid=wx1 and mch_id=100 with
                // PayKey K give appid=wx1&mch_id=100&key=K, which is then hashed.
                sb.Append(i.ToString().Trim() + "=" + v.Trim() + "&");
            }

            // PayKey must not be null, because Trim is called on it; key= always comes last,
            // outside the sort.
            sb.Append("key=" + PayKey.Trim());

            // The MD5 result is upper-cased before it is returned.
            return this.encryptService.MD5(sb.ToString()).ToUpper();
        }

        /// <summary>
        /// 设置微信退款返回参数
        /// </summary>
        /// <param name="repXml"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool SetRefundReturnInfo(string repXml, out string msg)
        {
            msg = "";


            var isSuccess = false;

            // A refund already at Success returns true at once with an empty message, without
            // parsing repXml or saving anything.
            if (RefundStatus == RefundStatusType.Success)
            {
                return true;
            }

            XmlDocument xml = new XmlDocument();
            // Malformed XML throws from LoadXml, and a missing return_code, result_code or
            // err_code_des node makes InnerText throw on null.
            xml.LoadXml(repXml);
            XmlElement ele = xml.DocumentElement;

            if (ele.SelectSingleNode("return_code").InnerText == "SUCCESS")
            {
                if (ele.SelectSingleNode("result_code").InnerText == "SUCCESS")
                {
                    // Both codes at SUCCESS move the status to Submit, not Success, matching the
                    // message that the refund is still waiting, and reset RefundTime to now.
                    this.RefundStatus = RefundStatusType.Submit;
                    this.RefundTime = DateTime.Now.ToShortTimeStamp();

                    msg = "退款提交成功,等待微信退款";
                    isSuccess = true;
                }
                else
                {
                    msg = ele.SelectSingleNode("err_code_des").InnerText;
                }
            }
            else
            {
                // A failed call puts the return_code text into the message.
                msg = "退款发生错误:" + ele.SelectSingleNode("return_code").InnerText;
            }

            // Remark receives the message on every path that reaches this line, so a failed refund
            // is saved together with its reason.
            this.Remark = msg;

            //更新退款信息
            var service = ServicesContainer.GetService<IWxDbStorage>();

            // The record is saved on both success and failure; only the early Success return skips
            // this.
            service.UpdateRefundInfo(this);

            // True only when return_code and result_code are both SUCCESS.
            return isSuccess;
        }
    }
}
