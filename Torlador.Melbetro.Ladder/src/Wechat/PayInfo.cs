/*
 * Represents one WeChat JSAPI payment order, stored as a table row, and builds the messages
 * exchanged for it. A new instance gets a 32-character nonce, a timestamp fixed at construction
 * and an encrypt service. GetPrepayPostData signs the order fields with GetPrepaySign and renders
 * the unified-order request XML. SetPrepayXml then reads prepay_id from the response, and after
 * that GetAppPaySign produces the signed parameters the client needs to start payment.
 * SetPayNotify copies the transaction ID and notice XML from a verified PayNotifyInfo when its
 * amount and trade number match.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.ORM.ClassModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// Maps to table wx_pay_model, keyed by column id.
    /// </summary>
    [Table("微信支付信息表", "wx_pay_model", "id")]
    public class PayInfo : PayBase
    {
        /// <summary>
        /// 登录地址
        /// </summary>
        public string LoginUrl { get; set; }
        /// <summary>
        /// 统一下单地址
        /// </summary>
        public string OrderUrl { get { return _url; } set { _url = value; } }
        /// <summary>
        /// 支付成功后的执行地址
        /// </summary>
        public string NotifyUrl { get; set; }
        /// <summary>
        /// 查询订单地址
        /// </summary>
        public string QueryUrl { get { return _url_query; } set { _url_query = value; } }

        public string TransactionId { get; set; }
        public string OutTradeNo { get; set; }
        public string Secret { get; set; }
        public string GrantType { get; set; }
        public string NonceStr { get { return _nonceStr; } set { _nonceStr = value; } }
        /// <summary>
        /// These three are read-only. The timestamp is fixed when the object is built, and the
        /// trade type and sign type start as JSAPI and MD5, with nothing in this class that changes
        /// them.
        /// </summary>
        public string TimeStamp { get { return _timeStamp; } }
        public string TradeType { get { return tradeType; } }
        public string SignType { get { return signType; } }


        public string OpenId { get; set; }
        public string ClientIp { get; set; }
        public string Body { get; set; }
        public string Attach { get; set; }
        public string PrepayId { get; set; }
        [StringType("prepayidxml", "PrepayIdXml", 30, 1000)]
        public string PrepayIdXml { get; set; }
        public bool PrepayIdSuccess { get; set; }
        public string PrepaySign { get; set; }
        /// <summary>
        /// 金额，单位：分
        /// </summary>
        public int TotalFee { get; set; }
        public int TotalRefundFee { get; set; }
        /// <summary>
        /// 支付成功通知XML
        /// </summary>
        [StringType("notifyxml", "NotifyXml", 30, 1000)]
        public string NotifyXml { get; set; }
        public long NotifyTime { get; set; }

        private string _url = "https://api.mch.weixin.qq.com/pay/unifiedorder";
        private string _url_query = "https://api.mch.weixin.qq.com/pay/orderquery";
        private string _nonceStr = "";
        /// <summary>
        /// Evaluated once per instance, so GetAppPaySign signs and returns the same value however
        /// late it is called.
        /// </summary>
        private string _timeStamp = DateTime.Now.ToShortTimeStamp().ToString();
        private string tradeType = "JSAPI";
        private string signType = "MD5";

        IEncryptService encryptService;


        public PayInfo()
        {
            // Every new instance, including one built by the ten-argument constructor, gets a
            // fresh 32-character nonce here.
            NonceStr = GetRandomString(32);
            encryptService = ServicesContainer.GetService<IEncryptService>(new EncryptService());
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the nonce, timestamp and encrypt
        /// service exist before the order fields are set.
        /// </summary>
        public PayInfo(string mchId, string payKey, string appId, string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp):this()
        {
            this.AppId = appId;
            this.MerchId = mchId;
            this.TotalFee = totalFee;
            this.OpenId = openId;
            this.OutTradeNo = outTradeNo;
            this.Body = body;
            this.Attach = attach;
            this.PayKey = payKey;
            this.ClientIp = clientIp;
            this.NotifyUrl = notifyUrl;
        }

        public void SetPayNotify(PayNotifyInfo data)
        {
            // Copies only when the notice verified and its fee and trade number equal this
            // order's; the int fee is widened to long for the comparison. Example: an order
            // TotalFee of 100 with a notice of 100 copies; a notice of 99 leaves the order
            // unchanged and raises no error.
            if (data.Success && this.TotalFee == data.TotalFee && this.OutTradeNo == data.OutTradeNo)
            {
                this.NotifyXml = data.NotifyXML;
                this.TransactionId = data.TransactionId;
            }
        }
        /// <summary>
        /// 下单微信时返回的信息
        /// </summary>
        /// <param name="responeXml"></param>
        public void SetPrepayXml(string responeXml)
        {
            // Text rejected by CheckXmlString leaves every property unchanged.
            if (!CheckXmlString(responeXml))
            {
                return;
            }
            this.PrepayIdXml = responeXml;
            // Malformed XML that passes the check makes this throw to the caller, after
            // PrepayIdXml has already been stored.
            var doc = GetXmDoc(responeXml);

            string result = this.GetXmlValue(doc, "return_code");

            if (result == "SUCCESS")
            {
                this.PrepayId = this.GetXmlValue(doc, "prepay_id");
            }

            // When return_code is not SUCCESS, PrepayId keeps its earlier value, and this flag
            // follows that value.
            this.PrepayIdSuccess = !string.IsNullOrEmpty(this.PrepayId);
        }
        /// <summary>
        /// 获取预付款数据
        /// </summary>
        /// <returns></returns>
        public string GetPrepayPostData()
        {
            var data = this;

            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("appid", data.AppId);
            postData.Add("attach", data.Attach);
            postData.Add("body", data.Body);
            postData.Add("mch_id", data.MerchId);
            postData.Add("nonce_str", data.NonceStr);
            postData.Add("notify_url", data.NotifyUrl);
            postData.Add("openid", data.OpenId);
            postData.Add("out_trade_no", data.OutTradeNo);
            postData.Add("spbill_create_ip", data.ClientIp);
            postData.Add("total_fee", data.TotalFee.ToString());
            postData.Add("trade_type", data.TradeType);

            // The signature is computed only while no prepay ID exists. After that the stored
            // PrepaySign is reused, so fields changed after a successful prepay are sent with the
            // old signature.
            if (string.IsNullOrEmpty(this.PrepayId))
            {
                this.PrepaySign = this.GetPrepaySign(postData);
            }
            // sign is added after signing, so it is not part of its own signing string.
            postData.Add("sign", this.PrepaySign);

            StringBuilder sb = new StringBuilder();
            try
            {
                sb.Append("<xml>");
                foreach (var item in postData)
                {
                    // Null or empty values are left out, as GetPrepaySign also leaves them out of
                    // the signed string.
                    if (item.Value != null && !item.Value.Equals(""))
                    {
                        // Only attach, body and sign are wrapped in CDATA; all other values are
                        // written raw.
                        if (item.Key == "attach" || item.Key == "body" || item.Key == "sign")
                        {
                            sb.Append("<" + item.Key + "><![CDATA[" + item.Value + "]]></" + item.Key + ">");
                        }
                        else
                        {
                            sb.Append("<" + item.Key + ">" + item.Value + "</" + item.Key + ">");
                        }
                    }
                }
                sb.Append("</xml>");
            }
            catch (System.Exception) { }

            return sb.ToString();
        }
        /// <summary>
        /// 获取预付款签名
        /// </summary>
        public string GetPrepaySign(Dictionary<string, string> param)
        {
            StringBuilder sb = new StringBuilder();

            // Keys are sorted before joining. Example: {mch_id: 9, appid: wx1, body: empty} with
            // PayKey K signs appid=wx1&mch_id=9&key=K, passed to MD5 and uppercased.
            ArrayList akeys = new ArrayList(param.Keys);
            akeys.Sort();
            foreach (var akey in akeys)
            {
                var avalue = param[akey.ToString()];
                if (avalue != null && !avalue.Equals(""))
                {
                    sb.Append(akey.ToString().Trim() + "=" + avalue.Trim() + "&");
                }
            }
            // No try surrounds this, so a null PayKey throws to the caller, unlike in
            // ConvertXmlToString.
            sb.Append("key=" + this.PayKey.Trim());

            string result = encryptService.MD5(sb.ToString()).ToUpper();
            return result;
        }
        /// <summary>
        /// 获取微信APP支付所需要的签名信息
        /// </summary>
        public object GetAppPaySign()
        {
            // A successful SetPrepayXml must come first.
            if (string.IsNullOrEmpty(this.PrepayId))
            {
                throw new System.Exception(" PrepayId is null.");
            }
            var signStr = "";

            // The fields go in a fixed order, and PayKey is appended untrimmed here, unlike the
            // trimmed key used in GetPrepaySign.
            signStr += "appId=" + this.AppId;
            signStr += "&nonceStr=" + this.NonceStr;
            signStr += "&package=prepay_id=" + this.PrepayId;
            signStr += "&signType=" + this.SignType;
            signStr += "&timeStamp=" + this.TimeStamp;
            signStr += "&key=" + this.PayKey;

            var sign = encryptService.MD5(signStr).ToUpper();

            // partnerid and prepayid are returned with the result but are not part of the signed
            // string.
            return new
            {
                appId = this.AppId,
                partnerid = this.MerchId,
                prepayid = this.PrepayId,
                package = "prepay_id=" + this.PrepayId,
                nonceStr = this.NonceStr,
                timeStamp = this.TimeStamp,
                signType = this.SignType,
                paySign = sign
            };
        }
    }
}
