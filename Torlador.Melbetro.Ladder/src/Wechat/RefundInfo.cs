/*
 * Holds a stored refund record that builds the signed XML refund request and records the gateway's
 * answer. The constructor stamps RefundTime and draws a random nonce. PayService resends a stored
 * record as it is, so its nonce stays the same across retries. GetRefundPostData collects the
 * request fields, signs them with GetRefundSign using PayKey and MD5, and writes the non-empty
 * ones into an XML body. SetRefundReturnInfo parses the reply, sets RefundStatus and Remark, and
 * saves the record through ILadderDbSession.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using System.Xml;

using Torlador.Melbetro.Ladder.Core;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.ClassModel;
using System.Xml.Serialization;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.ORM.BizModel;


namespace Torlador.Melbetro.Ladder.Wechat
{
    using Exception = System.Exception;
    /// <summary>
    /// 退款信息
    /// </summary>
    [Table("微信支付信息表", "wx_refund_model", "id")]
    public class RefundInfo : PayBase
    {
        /// <summary>
        /// Supplies the MD5 used for signing. It is set in the constructor from
        /// ServicesContainer.GetService, which is passed a new EncryptService.
        /// </summary>
        private IEncryptService encryptService;
        /// <summary>
        /// Default refund endpoint, which RefundUrl can replace.
        /// </summary>
        private string url_refund = "https://api.mch.weixin.qq.com/secapi/pay/refund";
        private string _url_query_refund = "https://api.mch.weixin.qq.com/pay/refundquery";

        /// <summary>
        /// Sent as sign_type, and it matches the MD5 hashing in GetRefundSign. It has no setter.
        /// </summary>
        private string signType = "MD5";

        public string RefundUrl
        {
            get
            {
                return url_refund;
            }
            set
            {
                url_refund = value;
            }
        }
        /// <summary>
        /// 退款通知地址
        /// </summary>
        public string RefundNotifyUrl { get; set; }
        /// <summary>
        /// 退款查询地址
        /// </summary>
        public string RefundQueryUrl
        {
            get
            {
                return _url_query_refund;
            }
            set
            {
                _url_query_refund = value;
            }
        }
        /// <summary>
        /// 客户微信唯一id
        /// </summary>
        public string OpenId { get; set; }
        /// <summary>
        /// 微信交易单号
        /// </summary>
        public string TransactionId { get; set; }
        /// <summary>
        /// 我方交易单号
        /// </summary>
        public string OutTradeNo { get; set; }
        /// <summary>
        /// 支付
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
        /// 退款金额
        /// </summary>
        public int RefundFee { get; set; }
        /// <summary>
        /// 这个参数解决(ERROR_CODE:INVALID_REQUEST   ERROR_MSG:Duplicate_REQUEST)是在一分钟内想付款的客户重复值同一个32位字符串
        /// </summary>
        public string RefundNonceStr { get; set; }

        /// <summary>
        /// 退款原因
        /// </summary>
        public string RefundRemark { get; set; }
        /// <summary>
        /// 退款时间戳
        /// </summary>
        public long RefundTime { get; set; }
        /// <summary>
        /// 退款通知时间戳
        /// </summary>
        public long RefundNotifyTime { get; set; }
        /// <summary>
        /// 退款成功时间
        /// </summary>
        public string RefundSuccessTime { get; set; }

        /// <summary>
        /// 退款通知信息
        /// </summary>
        [TextType("refundnotifyxml", "RefundNotifyXml",0,256,"",false,false)]
        public string RefundNotifyXml { get; set; }
        /// <summary>
        /// 签名类型
        /// </summary>
        public string SignType
        {
            get
            {
                return signType;
            }
        }
        /// <summary>
        /// 构造
        /// </summary>
        public RefundInfo()
        {
            //退款记录时间
            RefundTime = DateTime.Now.ToShortTimeStamp();
            //这个参数解决(ERROR_CODE:INVALID_REQUEST   ERROR_MSG:Duplicate_REQUEST
            //)是在一分钟内想付款的客户重复值同一个32位字符串
            RefundNonceStr = GetRandomString(15).ToLower();

            encryptService = ServicesContainer.GetService<IEncryptService>(new EncryptService());

        }
        /// <summary>
        /// 获取退款请求参数
        /// </summary>
        /// <returns>post数据</returns>
        public string GetRefundPostData()
        {
            // Every request field is added before signing. "sign" is added only afterwards, so it
            // is not part of its own input.
            Dictionary<string, string> requestData = new Dictionary<string, string>();
            requestData.Add("appid", AppId);
            requestData.Add("mch_id", MerchId);
            requestData.Add("nonce_str", RefundNonceStr);
            requestData.Add("sign_type", SignType);
            requestData.Add("transaction_id", TransactionId);
            requestData.Add("out_refund_no", OutRefundNo);
            requestData.Add("total_fee", TotalFee.ToString());
            requestData.Add("refund_fee", RefundFee.ToString());
            requestData.Add("refund_desc", RefundRemark);
            requestData.Add("notify_url", RefundNotifyUrl);
            //签名
            string sign = GetRefundSign(requestData);

            requestData.Add("sign", sign);

            StringBuilder sb = new StringBuilder();
            try
            {
                sb.Append("<xml>");
                foreach (KeyValuePair<string, string> kv in requestData)
                {
                    // Null or empty values are left out of the XML, just as GetRefundSign leaves
                    // them out of the signature. For example, a null RefundRemark means no
                    // refund_desc element and no refund_desc in the signed string.
                    if (kv.Value != null && kv.Value != "")
                    {
                        // Only the signature is wrapped in CDATA. Other values are written as they
                        // are.
                        if (kv.Key.ToString() == "sign")
                            sb.Append("<" + kv.Key + "><![CDATA[" + kv.Value + "]]></" + kv.Key + ">");
                        else
                            sb.Append("<" + kv.Key + ">" + kv.Value + "</" + kv.Key + ">");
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
        /// 获取退款签名
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public string GetRefundSign(Dictionary<string, string> param)
        {
            StringBuilder sb = new StringBuilder();
            // Keys are sorted (ArrayList.Sort: the current culture's string order) and joined as k=v&,
            // with key=PayKey added last, then hashed with MD5 and upper-cased. Example: appid=a&mch_id=m&...&key=K.
            ArrayList akeys = new ArrayList(param.Keys);
            akeys.Sort();
            foreach (object k in akeys)
            {
                // Keys and values are trimmed only in the signed string. The XML body carries them
                // untrimmed.
                string v = param[k.ToString()];
                if (v != null && v != "")
                {
                    sb.Append(k.ToString().Trim() + "=" + v.Trim() + "&");
                }
            }
            sb.Append("key=" + PayKey.Trim());

            // The MD5 hex digest is upper-cased before it is returned as the sign value.
            return encryptService.MD5(sb.ToString()).ToUpper();
        }
        /// <summary>
        /// 解析退款返回信息
        /// </summary>
        /// <param name="repXml"></param>
        /// <returns></returns>
        public bool SetRefundReturnInfo(string repXml,out string msg)
        {
            msg = "";
            bool result = false;
            // A refund already marked Success returns true at once, with an empty msg. Nothing is
            // parsed or saved.
            if (RefundStatus == RefundStatusType.Success)
            {
                return true;
            }
            XmlDocument doc=new XmlDocument();
            // External resources referenced by the XML are not resolved while it is loaded.
            doc.XmlResolver = null;
            doc.LoadXml(repXml);
            XmlElement root = doc.DocumentElement;
            if (root.SelectSingleNode("return_code").InnerText == "SUCCESS")
            {
                // Both codes SUCCESS only moves the record to Submit and restamps RefundTime.
                // RefundStatus.Success is set only by SetRefundNotifyInfo.
                if (root.SelectSingleNode("result_code").InnerText == "SUCCESS")
                {
                    RefundStatus = RefundStatusType.Submit;
                    RefundTime = DateTime.Now.ToShortTimeStamp();
                    msg = "退款提交成功,等待微信退款";
                    result = true;
                }
                else
                {
                    // Business failure: the message comes from err_code_des, and the status is
                    // left unchanged.
                    msg = root.SelectSingleNode("err_code_des").InnerText;
                }
            }
              
            else
            {
                msg = "退款发生错误:"+root.SelectSingleNode("return_code").InnerText;
            }
            Remark = msg;

            // The record is saved on every path that got this far, including failures, so Remark
            // keeps the gateway message.
            var ladderDbSessioin = ServicesContainer.GetService<ILadderDbSession>();
            ladderDbSessioin.UpdateRefundInfo(this);

            return result;
        }
    }
}
