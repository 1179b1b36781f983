/*
 * Holds one WeChat Pay order record, stored in table vx_pay_info, and produces the signed data
 * needed to place and launch it. The nonce and timestamp are fixed when the object is constructed.
 * GetPrepayPostData signs the order fields through GetPrepaySign and renders them as the XML body
 * for the unified order. SetPrepayId records the reply, GetAppPaySign builds a second signed
 * object for the client, and SetPayNotify records the callback. Both signatures are MD5 over
 * key=value pairs joined by "&", ending with "&key=" and PayKey, and then uppercased.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Torlador.Ladder.Wechat.Core;
using Torlador.Melbetro;
using Torlador.Melbetro.ModelProvider;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
namespace Torlador.Ladder.Wechat.Models
{
    /// <summary>
    /// 微信支付信息
    /// </summary>
    [TableAttribute("微信支付信息表", "vx_pay_info", "id")]
    public class VxPayInfo : PayBaseInfo, IWxPayInfo
    {
        /// <summary>
        /// These defaults can be replaced through OrderUrl and QueryUrl.
        /// </summary>
        private string _url = WechatHosts.Url("https://api.mch.weixin.qq.com/pay/unifiedorder");
        private string _url_query = WechatHosts.Url("https://api.mch.weixin.qq.com/pay/orderquery");
        /// <summary>
        /// The constructor replaces this with GetRandomString(32), so the nonce is set once for
        /// each object and shared by both signatures.
        /// </summary>
        private string _nonceStr = "";
        /// <summary>
        /// Captured once, when the object is created, so GetAppPaySign signs and returns this
        /// construction-time value rather than the time of signing.
        /// </summary>
        private string _timeStamp = System.DateTime.Now.ToShortTimeStamp().ToString();
        /// <summary>
        /// tradeType and signType have no setters, so every order is sent as JSAPI and the client
        /// signature always declares MD5.
        /// </summary>
        private string tradeType = "JSAPI";
        private string signType = "MD5";
        /// <summary>
        /// Set in the constructor and used for the MD5 in both GetPrepaySign and GetAppPaySign.
        /// </summary>
        private IEncryptService encryptService;
        /// <summary>
        /// 登录cgi连接
        /// </summary>
        public string LoginUrl { get; set; }
        /// <summary>
        /// 统一下单连接
        /// </summary>
        public string OrderUrl { get { return _url; } set { _url = value; } }
        /// <summary>
        /// 回调通知连接
        /// </summary>
        public string NotifyUrl { get; set; }
        /// <summary>
        /// 订单查询连接
        /// </summary>
        public string QueryUrl { get { return _url_query; } set { _url_query = value; } }
        /// <summary>
        /// 微信支付订单号
        /// </summary>
        public string TransactionId { get; set; }
        /// <summary>
        /// 商户交易流水号
        /// </summary>
        public string OutTradeNo { get; set; }
        /// <summary>
        /// 公众平台AppSecret
        /// </summary>
        public string Secret { get; set; }
        /// <summary>
        /// 获取登录授权编码
        /// </summary>
        public string GrantType { get; set; }
        /// <summary>
        /// 32位随机字符串
        /// </summary>
        public string NonceStr { get { return _nonceStr; } set { _nonceStr = value; } }
        /// <summary>
        /// 秒级时间戳
        /// </summary>
        public string TimeStamp { get { return _timeStamp; } }
        /// <summary>
        /// 交易类型
        /// </summary>
        public string TradeType { get { return tradeType; } }
        /// <summary>
        /// 加密方式
        /// </summary>
        public string SignType { get { return signType; } }
        /// <summary>
        /// Oauth2验证获取的openId
        /// </summary>
        public string OpenId { get; set; }
        /// <summary>
        /// 调起支付用户的IP
        /// </summary>
        public string ClientIp { get; set; }
        /// <summary>
        /// 商品描述
        /// </summary>
        public string Body { get; set; }
        /// <summary>
        /// 附加数据
        /// </summary>
        public string Attach { get; set; }
        /// <summary>
        /// 调起客户端预支付编码
        /// </summary>
        public string PrepayId { get; set; }
        /// <summary>
        /// 预付款后返回的预支付ID字符串，
        /// 以进行应用或小程序内的微信支付
        /// </summary>
        [StringType("prepayidxml", "PrepayIdXml", 30, 1000, "", StringFormatType.None, "")]
        public string PrepayIdXml { get; set; }
        /// <summary>
        /// 是否生成预支付ID成功
        /// </summary>
        public bool PrepayIdSuccess { get; set; }
        /// <summary>
        /// 预支付签名
        /// </summary>
        public string PrepaySign { get; set; }
        /// <summary>
        /// 订单总金额：单位为分
        /// </summary>
        public int TotalFee { get; set; }
        /// <summary>
        /// 退款总金额：单位为分
        /// </summary>
        public int TotalRefundFee { get; set; }
        /// <summary>
        /// 回调结果通知
        /// </summary>
        [StringType("notifyxml", "NotifyXml", 30, 1000, "", StringFormatType.None, "")]
        public string NotifyXml { get; set; }
        /// <summary>
        /// 回调成功时间
        /// </summary>
        public long NotifyTime { get; set; }
        /// <summary>
        /// 构造器
        /// </summary>
        public VxPayInfo() : base()
        {
            NonceStr = GetRandomString(32);
            // Resolved from ServicesContainer once, when the object is constructed, with a new
            // EncryptService passed as the argument.
            encryptService = ServicesContainer.GetService<IEncryptService>(new EncryptService());
        }
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="mchId">微信支付分配的商户号</param>
        /// <param name="payKey">商户支付密钥</param>
        /// <param name="appId">微信分配的公众账号ID</param>
        /// <param name="openId">用户标识</param>
        /// <param name="outTradeNo">商户订单号</param>
        /// <param name="totalFee">总金额</param>
        /// <param name="body">商品描述</param>
        /// <param name="notifyUrl">通知地址</param>
        /// <param name="attach">附加数据</param>
        /// <param name="clientIp">用户IP</param>
        public VxPayInfo(string mchId, string payKey, string appId, string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp)
            : this()
        {
            // PayKey is never sent in the request; it only ends each signed string as "&key=" plus
            // PayKey.
            AppId = appId;
            MerchId = mchId;
            this.TotalFee = totalFee;
            this.OpenId = openId;
            this.OutTradeNo = outTradeNo;
            this.Body = body;
            this.Attach = attach;
            this.PayKey = payKey;
            this.ClientIp = clientIp;
            this.NotifyUrl = notifyUrl;
        }
        /// <summary>
        /// 支付通知
        /// </summary>
        /// <param name="data"></param>
        public void SetPayNotify(PayNotifyInfo data)
        {
            // Records the callback only when it reports success and matches this order's fee and
            // trade number; any mismatch is ignored silently. For example, an order of 100 fen
            // with a notify of 99 keeps NotifyXml and TransactionId unchanged.
            if (data.Success && this.TotalFee == data.TotalFee && this.OutTradeNo == data.OutTradeNo)
            {
                this.NotifyXml = data.NotifyXML;
                this.TransactionId = data.TransactionId;
            }
        }
        /// <summary>
        /// 根据预支付编号设置支付信息
        /// </summary>
        /// <param name="xml">预支付响应</param>
        /// <param name="prepayId">预支付编号</param>
        public void SetPrepayId(string xml, string prepayId)
        {
            this.PrepayIdXml = xml;
            this.PrepayId = prepayId;
            // A null or empty prepayId marks the prepay as failed, but the raw xml is still kept.
            PrepayIdSuccess = !string.IsNullOrEmpty(PrepayId);
        }
        /// <summary>
        /// 获取预支付提交的内容
        /// </summary>
        /// <returns></returns>
        public string GetPrepayPostData()
        {
            // Builds the unified order fields in sorted key order, signs them, and renders them as
            // an XML body.
            VxPayInfo info = this;
            var param = new Dictionary<string, string>();
            param.Add("appid", info.AppId);
            param.Add("attach", info.Attach);
            param.Add("body", info.Body);
            param.Add("mch_id", info.MerchId);
            param.Add("nonce_str", info.NonceStr);
            param.Add("notify_url", info.NotifyUrl);
            param.Add("openid", info.OpenId);
            param.Add("out_trade_no", info.OutTradeNo);
            param.Add("spbill_create_ip", info.ClientIp);
            param.Add("total_fee", info.TotalFee.ToString());
            param.Add("trade_type", info.TradeType);
            // Signs only while PrepayId is empty. Once a prepay id is set, the stored PrepaySign
            // is reused as it stands.
            if (string.IsNullOrEmpty(PrepayId))
            {
                PrepaySign = GetPrepaySign(param);
            }
            // sign is added after the signature is computed, so it is never part of its own
            // signature.
            param.Add("sign", PrepaySign);
            var stringBuilder = new StringBuilder();
            try
            {
                stringBuilder.Append("<xml>");

                foreach (KeyValuePair<string, string> temp in param)
                {
                    // Null and empty values are skipped, which matches GetPrepaySign, so the XML
                    // fields and the signed fields are the same set.
                    if (temp.Value != null && temp.Value != "")
                    {
                        // attach, body and sign are wrapped in CDATA; every other value is
                        // inserted as raw text.
                        if (temp.Key == "attach" || temp.Key == "body" || temp.Key == "sign")
                        {
                            //商品描述通常是中文并且带括号，故使用标准格式
                            stringBuilder.Append("<" + temp.Key + "><![CDATA[" + temp.Value + "]]></" + temp.Key + ">");
                        }
                        else
                        {
                            // For example, mch_id "9" renders as <mch_id>9</mch_id>.
                            stringBuilder.Append("<" + temp.Key + ">" + temp.Value + "</" + temp.Key + ">");
                        }
                    }
                }
                stringBuilder.Append("</xml>");
            }
            catch (Exception) { }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// 计算Sign签名
        /// </summary>
        /// <returns></returns>
        public string GetPrepaySign(Dictionary<string, string> param)
        {
            // A null map throws ArgumentNullException, and an empty PayKey throws before anything
            // is hashed.
            if (param == null) { throw new ArgumentNullException("param"); }
            if (string.IsNullOrEmpty(this.PayKey))
            {
                throw new System.Exception("支付秘钥(PayKey)不允许为空");
            }

            int parameterCount = 0;
            var stringBuilder = new StringBuilder();
            var asciiOrderArr = new System.Collections.ArrayList(param.Keys);
            // Keys are sorted before joining, so the signed string does not depend on the
            // dictionary's order.
            asciiOrderArr.Sort();
            foreach (var key in asciiOrderArr)
            {
                string val = param[key.ToString()];
                // Null and empty values are left out of the signed string.
                if (val != null && val != "")
                {
                    parameterCount++;
                    // Both keys and values are trimmed before joining, unlike the values written
                    // into the XML by GetPrepayPostData.
                    stringBuilder.Append(key.ToString().Trim() + "=" + val.Trim() + "&");
                }
            }
            // For example, the map {appid: "wx1", body: "", mch_id: "9"} with PayKey "k" hashes
            // "appid=wx1&mch_id=9&key=k", and the MD5 result is uppercased.
            stringBuilder.Append("key=" + PayKey.Trim());
            return encryptService.MD5(stringBuilder.ToString()).ToUpper();
        }
        /// <summary>
        /// 计算调起支付API参数签名
        /// </summary>
        /// <returns></returns>
        public object GetAppPaySign()
        {
            // The client signature needs a prepay id, so SetPrepayId must have stored a non-empty
            // one first.
            if (string.IsNullOrEmpty(PrepayId)) { throw new Exception(" PrepayId is null."); }
            // The field order is fixed here and the values are not trimmed. For example, it signs
            // "appId=wx1&nonceStr=N&package=prepay_id=P&signType=MD5&timeStamp=T&key=K".
            string stringA = "appId=" + AppId + "&nonceStr=" + NonceStr + "&package=prepay_id=" + PrepayId + "&signType=" + SignType + "&timeStamp=" + TimeStamp;
            string stringSignTemp = stringA + "&key=" + PayKey;
            // The returned object also carries partnerId, taken from MerchId, which is not part of
            // the signed string.
            string sign = encryptService.MD5(stringSignTemp).ToUpper();
            //构建业务对象
            return new { appId = AppId, partnerId = MerchId, prepayid = PrepayId, package = "prepay_id=" + PrepayId, nonceStr = NonceStr, timeStamp = TimeStamp, signType = SignType, paySign = sign };
        }
    }
}
