/*
 * Drives Wechat Pay for stored orders. A sign request creates or loads a pay record, asks the
 * unified-order URL for a prepay id when the record has none, saves the reply and returns the
 * client signature. Payment and refund callbacks are parsed from XML and checked, by an MD5
 * signature for payments and by decrypting req_info for refunds; they are then written back onto
 * the stored order or refund record, and ReturnXml carries the reply. Refund posts a
 * certificate-authenticated request and grows the order's refund total only on success. All state
 * lives in IWxDbStorage, fetched from ServicesContainer on each call.
 */
using Torlador.Melbetro;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Ladder;
using Torlador.Ladder.Wechat.Core;
using Torlador.Ladder.Wechat.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace Torlador.Hermes.Wechat.Services
{
    public class WxPayService : BaseService, IWxPayService
    {
        public override ServiceLifeScope LifeScope
        {
            get
            {
                return ServiceLifeScope.Sington;
            }
        }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public PayChannelType PayChannel { get { return PayChannelType.Wechat; } }

        public WxPayService() : base(false)
        {

        }

        /// <summary>
        /// Reads the stored app configuration by app id. Both notify handlers use it for PayKey; if
        /// the lookup yields null, the PayKey access throws inside their try, and the exception
        /// becomes a FAIL reply.
        /// </summary>
        public IWechatConfig GetWechatConfig(string appId)
        {
            return ServicesContainer.GetService<IWxDbStorage>().GetWechatConfigByAppId(appId);
        }

        #region 获取微信支付签名
        /// <summary>
        /// Unpacks PaySignArgs into the full overload, passing OrderSn as outTradeNo.
        /// </summary>
        public object GetWxAppPaySign(PaySignArgs args)
        {
            return GetWxAppPaySign(args.MerchId, args.PayKey, args.AppId, args.OpenId, args.OrderSn, args.TotalFee, args.Body, args.NotifyUrl, args.Attach, args.ClientIp);
        }

        /// <summary>
        /// After validation, any record already stored under openId and outTradeNo is reused, so
        /// repeat calls for one order share its prepay id; only a new record needs a valid
        /// clientIp.
        /// </summary>
        public object GetWxAppPaySign(string merchId, string payKey, string appId, string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp)
        {
            if (string.IsNullOrEmpty(merchId))
            {
                throw new ArgumentNullException("merchId");
            }

            if (string.IsNullOrEmpty(openId))
            {
                throw new ArgumentNullException("openId");
            }

            if (string.IsNullOrEmpty(outTradeNo))
            {
                throw new ArgumentNullException("outTradeNo");
            }

            if (totalFee == 0 || totalFee < 0)
            {
                throw new ArgumentException("totalFee必须大于0。");
            }

            if (string.IsNullOrEmpty(notifyUrl))
            {
                throw new ArgumentNullException("notifyUrl");
            }

            if (string.IsNullOrEmpty(body))
            {
                throw new ArgumentNullException("body");
            }

            var _storage = ServicesContainer.GetService<IWxDbStorage>();
            // When a record exists, every argument except openId and outTradeNo is ignored, and
            // the stored merchant, key, fee and body are used instead.
            var _info = _storage.GetPayInfo(openId, outTradeNo);

            if (_info == null)
            {
                if (!IpHelper.IsIp(clientIp))
                {
                    throw new Exception("参数clientIp不是有效的IP地址。");
                }

                _info = new VxPayInfo(merchId, payKey, appId, openId, outTradeNo, totalFee, body, notifyUrl, attach, clientIp);
                _storage.InsertPayInfo(_info);
                // read back as stored: the ORM leaves the inserted object without its row id, and updating it would write id 0
                _info = _storage.GetPayInfo(openId, outTradeNo) ?? _info;
            }

            // A unified-order request is made only for a record without a prepay id; it sets
            // PrepayId on success and saves the record once the reply passes the XML check.
            if (string.IsNullOrEmpty(_info.PrepayId))
            {
                RequestPrepayId((VxPayInfo)_info);
            }

            // A still-empty PrepayId means the request did not succeed, and the exception carries
            // the record's PrepayIdXml as its message.
            if (string.IsNullOrEmpty(_info.PrepayId))
            {
                throw new Exception(_info.PrepayIdXml);
            }

            return _info.GetAppPaySign();
        }

        /// <summary>
        /// Resumes an existing order: a missing record throws, and a record lacking a prepay id
        /// gets one requested as in the full overload.
        /// </summary>
        public object GetWxAppPaySign(string openId, string outTradeNo)
        {
            var _info = ServicesContainer.GetService<IWxDbStorage>().GetPayInfo(openId, outTradeNo);

            if (_info == null)
            {
                throw new Exception("支付单信息不存在");
            }

            if (string.IsNullOrEmpty(_info.PrepayId))
            {
                RequestPrepayId((VxPayInfo)_info);
            }

            if (string.IsNullOrEmpty(_info.PrepayId))
            {
                throw new Exception(_info.PrepayIdXml);
            }

            return _info.GetAppPaySign();
        }
        #endregion

        #region 获取微信支付签名

        public object GetWxJsApiPaySign(PaySignArgs args)
        {
            return GetWxJsApiPaySign(args.MerchId, args.PayKey, args.AppId, args.OpenId, args.OrderSn, args.TotalFee, args.Body, args.NotifyUrl, args.Attach, args.ClientIp);
        }

        /// <summary>
        /// Follows the same validation and record flow as the app overload, with payKey also
        /// required to be non-empty.
        /// </summary>
        public object GetWxJsApiPaySign(string merchId, string payKey, string appId, string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp)
        {
            if (string.IsNullOrEmpty(merchId))
            {
                throw new ArgumentNullException("merchId");
            }

            if (string.IsNullOrEmpty(payKey))
            {
                throw new ArgumentNullException("payKey", "支付秘钥不允许为空");
            }

            if (string.IsNullOrEmpty(openId))
            {
                throw new ArgumentNullException("openId");
            }

            if (string.IsNullOrEmpty(outTradeNo))
            {
                throw new ArgumentNullException("outTradeNo");
            }

            if (totalFee == 0 || totalFee < 0)
            {
                throw new ArgumentException("totalFee必须大于0。");
            }

            if (string.IsNullOrEmpty(notifyUrl))
            {
                throw new ArgumentNullException("notifyUrl");
            }

            if (string.IsNullOrEmpty(body))
            {
                throw new ArgumentNullException("body");
            }

            var _storage = ServicesContainer.GetService<IWxDbStorage>();
            var _info = _storage.GetPayInfo(openId, outTradeNo);

            if (_info == null)
            {
                if (!IpHelper.IsIp(clientIp))
                {
                    throw new Exception("参数clientIp不是有效的IP地址。");
                }

                _info = new VxPayInfo(merchId, payKey, appId, openId, outTradeNo, totalFee, body, notifyUrl, attach, clientIp);
                _storage.InsertPayInfo(_info);
                // read back as stored: the ORM leaves the inserted object without its row id, and updating it would write id 0
                _info = _storage.GetPayInfo(openId, outTradeNo) ?? _info;
            }

            if (string.IsNullOrEmpty(_info.PrepayId))
            {
                RequestPrepayId((VxPayInfo)_info);
            }

            if (string.IsNullOrEmpty(_info.PrepayId))
            {
                throw new Exception(_info.PrepayIdXml);
            }

            return _info.GetAppPaySign();
        }

        /// <summary>
        /// Follows the same resume flow as the app-side two-argument overload.
        /// </summary>
        public object GetWxJsApiPaySign(string openId, string outTradeNo)
        {
            var _info = ServicesContainer.GetService<IWxDbStorage>().GetPayInfo(openId, outTradeNo);

            if (_info == null)
            {
                throw new Exception("支付单信息不存在");
            }

            if (string.IsNullOrEmpty(_info.PrepayId))
            {
                RequestPrepayId((VxPayInfo)_info);
            }

            if (string.IsNullOrEmpty(_info.PrepayId))
            {
                throw new Exception(_info.PrepayIdXml);
            }

            return _info.GetAppPaySign();
        }

        #endregion

        #region 获取Perpay_Id

        /// <summary>
        /// Posts the record's prepay XML to its OrderUrl. When return_code is SUCCESS, the raw
        /// reply and prepay_id are stored on the record. A reply failing CheckXmlString returns
        /// without saving; any other reply, success or not, is written back through UpdatePayInfo.
        /// </summary>
        private void RequestPrepayId(VxPayInfo info)
        {
            //获取统一下单预生成订单参数
            var postData = info.GetPrepayPostData();

            //获取统一下单预生成订单Prepay_id
            var returnResult = HttpPostAsync(info.OrderUrl, postData).Result.Respone;

            if (!CheckXmlString(returnResult))
                return;

            XmlDocument returnDoc = GetXmDoc(returnResult);

            var returnCode = GetXmlValue(returnDoc, "return_code");
            var returnMsg = GetXmlValue(returnDoc, "return_msg");

            if (returnCode == "SUCCESS")
            {
                info.SetPrepayId(returnResult, GetXmlValue(returnDoc, "prepay_id"));
            }

            ServicesContainer.GetService<IWxDbStorage>().UpdatePayInfo(info);
        }
        #endregion

        #region 支付通知
        /// <summary>
        /// Parses a payment callback, checks its MD5 signature with its order's key (else the app's), and on success
        /// stores the callback XML and transaction id on the matching order. ReturnXml always holds
        /// the answer to send back.
        /// </summary>
        public PayNotifyInfo GetPayNotifyInfo(string notifyXml)
        {
            var notifyInfo = new PayNotifyInfo(notifyXml);
            if (!CheckXmlString(notifyXml))
            {
                notifyInfo.Success = false;
                notifyInfo.ReturnXml = BuildReturnXml("FAIL", "非法回调请求!");
                return notifyInfo;
            }

            // Success stays false unless the signature check below passes; a result_code other
            // than SUCCESS leaves it false without a separate assignment.
            notifyInfo.Success = false;
            IEncryptService encrypt = ServicesContainer.GetService<IEncryptService>();
            try
            {
                XmlDocument doc = GetXmDoc(notifyInfo.NotifyXML);
                if (GetXmlValue(doc, "return_code") == "SUCCESS")
                {
                    if (GetXmlValue(doc, "result_code") == "SUCCESS")
                    {
                        //判断签名
                        var sign = GetXmlValue(doc, "sign").ToUpper();
                        // These fields are copied before the signature is checked, so a rejected
                        // callback still carries them for the caller to inspect.
                        notifyInfo.TransactionId = GetXmlValue(doc, "transaction_id");
                        notifyInfo.OutTradeNo = GetXmlValue(doc, "out_trade_no");
                        notifyInfo.TotalFee = GetXmlValue(doc, "total_fee").ConvertTo<long>();
                        notifyInfo.OpenId = GetXmlValue(doc, "openid");
                        notifyInfo.AppId = GetXmlValue(doc, "appid");
                        notifyInfo.MerchId = GetXmlValue(doc, "mch_id");
                        notifyInfo.TimeEnd = GetXmlValue(doc, "time_end");

                        var config = GetWechatConfig(notifyInfo.AppId);
                        // The signature is computed over every non-empty field except sign, sorted
                        // by name, joined as name=value with "&" and ending in "key=<PayKey>" (the
                        // merchant key Wechat Pay signs with: the one stored on the order, which signed
                        // its prepay, else the app's). For example, appid=a, total_fee=1 gives
                        // "appid=a&total_fee=1&key=K".
                        var payKey = ServicesContainer.GetService<IWxDbStorage>().GetPayInfo(notifyInfo.OpenId, notifyInfo.OutTradeNo)?.PayKey ?? config.PayKey;
                        // Both sides are upper-cased, so the hex case of the incoming sign does
                        // not matter.
                        if ((encrypt.MD5(ConvertXmlToString(payKey, notifyInfo.NotifyXML)).ToUpper()) == sign)
                        {
                            notifyInfo.Success = true;
                            notifyInfo.ReturnXml = BuildReturnXml("SUCCESS", "OK");
                        }
                        else
                        {
                            notifyInfo.Success = false;
                            notifyInfo.ReturnXml = BuildReturnXml("FAIL", "签名不一致!");
                        }
                    }
                    else
                    {
                        notifyInfo.ReturnXml = BuildReturnXml("FAIL", "支付通知失败!");
                    }
                }
                else
                {
                    notifyInfo.Success = false;
                    notifyInfo.ReturnXml = BuildReturnXml("FAIL", "支付通知失败!");
                }
            }
            catch (Exception ex)
            {
                notifyInfo.Success = false;
                notifyInfo.ReturnXml = BuildReturnXml("FAIL", ex.Message);
            }

            // Only a verified callback touches storage: the order is found again by openId and
            // out_trade_no, receives the raw XML and the transaction id, and is read back.
            if (notifyInfo.Success)
            {
                string outTradeNo = notifyInfo.OutTradeNo;
                string openId = notifyInfo.OpenId;

                var _wxStorage = ServicesContainer.GetService<IWxDbStorage>();
                var _orderInfo = _wxStorage.GetPayInfo(openId, outTradeNo);

                // A verified notice for an unknown order is turned into FAIL, so the reply does
                // not acknowledge it.
                if (_orderInfo == null)
                {
                    SetOrderNotExists(notifyInfo);
                }
                else
                {
                    //保存支付通知信息
                    _orderInfo.NotifyXml = notifyXml;
                    _orderInfo.TransactionId = notifyInfo.TransactionId;
                    _wxStorage.UpdatePayInfo(_orderInfo);

                    // Reading back after the update shows whether the write took effect; an empty
                    // TransactionId, or one that differs from the notice, switches the reply to
                    // FAIL.
                    _orderInfo = _wxStorage.GetPayInfo(openId, outTradeNo);
                    if (string.IsNullOrEmpty(_orderInfo.TransactionId) || _orderInfo.TransactionId != notifyInfo.TransactionId)
                    {
                        SetOrderUpdateFail(notifyInfo);
                    }
                }
            }
            return notifyInfo;
        }
        #endregion

        #region 退款

        /// <summary>
        /// Validates the inputs and the certificate path, checks that this refund keeps the order's
        /// cumulative refunds within its total, then posts the refund with the client certificate.
        /// Returns true on success; a failed reply is thrown as an exception carrying the message
        /// from SetRefundReturnInfo.
        /// </summary>
        public bool Refund(string openId, string outTtradeNo, string outRefundNo, int refundFee, string reason, string notifyUrl, string certFile, string password)
        {
            if (string.IsNullOrEmpty(openId))
            {
                throw new ArgumentNullException("openId");
            }

            if (string.IsNullOrEmpty(outTtradeNo))
            {
                throw new ArgumentNullException("outTtradeNo");
            }

            if (string.IsNullOrEmpty(notifyUrl))
            {
                throw new ArgumentNullException("notifyUrl");
            }

            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }

            if (refundFee <= 0)
            {
                throw new Exception("退款金额必须大于0");
            }

            if (!System.IO.File.Exists(certFile))
            {
                throw new System.IO.FileNotFoundException("证书文件不存在", certFile);
            }

            //退款申请前置验证
            var _wxStorage = ServicesContainer.GetService<IWxDbStorage>();
            var _orderInfo = _wxStorage.GetPayInfo(openId, outTtradeNo);

            if (_orderInfo == null)
            {
                throw new Exception("原订单不存在");
            }

            // Worked case: with TotalFee 100 and TotalRefundFee 60, a refundFee of 40 passes (60 +
            // 40 = 100), while 41 throws (101 > 100).
            if (refundFee + _orderInfo.TotalRefundFee > _orderInfo.TotalFee)
            {
                throw new Exception("总退款金额不得大于订单总金额");
            }

            // The refund record is looked up by its refund number; when one exists, the call resends
            // that record with its stored fee, reason and notifyUrl; refundFee still goes into TotalRefundFee.
            var _refundInfo = _wxStorage.GetRefundInfo(outRefundNo);

            // A new refund copies the merchant, PayKey, ids and total from the order and is
            // inserted before posting, so a failed post still leaves it stored. The order's Remark
            // is stamped with the current time, and the order is saved afterwards on either
            // outcome.
            if (_refundInfo == null)
            {
                _refundInfo = new VxRefundInfo();
                _refundInfo.AppId = _orderInfo.AppId;
                _refundInfo.MerchId = _orderInfo.MerchId;
                _refundInfo.PayKey = _orderInfo.PayKey;
                _refundInfo.OutTradeNo = _orderInfo.OutTradeNo;
                _refundInfo.OpenId = _orderInfo.OpenId;
                _refundInfo.TransactionId = _orderInfo.TransactionId;
                _refundInfo.OutRefundNo = outRefundNo;
                _refundInfo.TotalFee = _orderInfo.TotalFee;
                _refundInfo.RefundFee = refundFee;
                _refundInfo.RefundRemark = reason;
                _refundInfo.RefundNotifyUrl = notifyUrl;

                _wxStorage.InsertRefundInfo(_refundInfo);

                ((VxPayInfo)_orderInfo).Remark = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "退款";
            }

            var refundPostData = _refundInfo.GetRefundPostData();

            // MachineKeySet loads the private key into the machine key store, and PersistKeySet
            // keeps it there after the certificate object is released.
            X509Certificate2 cert = new X509Certificate2(certFile, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);

            var returnResultPost = HttpPostAsync(_refundInfo.RefundUrl, refundPostData, cert).Result.Respone;

            string msg;

            // SetRefundReturnInfo parses the reply, returns whether it succeeded and puts its
            // message in msg; the message is then copied to the refund record's Remark.
            var result = _refundInfo.SetRefundReturnInfo(returnResultPost, out msg);

            ((VxRefundInfo)_refundInfo).Remark = msg;

            // On failure the order is still saved, carrying a new refund's Remark, but its refund
            // total is left unchanged before the message is thrown.
            if (!result)
            {
                _wxStorage.UpdatePayInfo(_orderInfo);
                throw new Exception(msg);
            }

            // The running total grows only after a successful reply, and the limit check above
            // reads this value on the next call.
            _orderInfo.TotalRefundFee += refundFee;
            _wxStorage.UpdatePayInfo(_orderInfo);

            return result;
        }
        #endregion

        #region 退款通知
        /// <summary>
        /// The outer XML supplies appid, mch_id and the encrypted req_info. Refund fields are read
        /// only after req_info decrypts to XML that passes CheckXmlString. No MD5 signature is
        /// computed on this path.
        /// </summary>
        public RefundNotifyInfo GetRefundNotifyInfo(string notifyXml)
        {
            var notifyInfo = new RefundNotifyInfo(notifyXml);
            if (!CheckXmlString(notifyXml))
            {
                notifyInfo.Success = false;
                notifyInfo.ReturnXml = BuildReturnXml("FAIL", "非法回调请求!");
                return notifyInfo;
            }

            IEncryptService encrypt = ServicesContainer.GetService<IEncryptService>();
            try
            {
                XmlDocument doc = GetXmDoc(notifyInfo.NotifyXML);
                if (GetXmlValue(doc, "return_code") == "SUCCESS")
                {
                    notifyInfo.AppId = GetXmlValue(doc, "appid");
                    notifyInfo.MerchId = GetXmlValue(doc, "mch_id");

                    var reqInfo = GetXmlValue(doc, "req_info");
                    StringHelper.IsBase64(reqInfo);

                    // The decryption key comes from the app configuration for appid, not from the
                    // stored refund record.
                    var config = GetWechatConfig(notifyInfo.AppId);

                    // The decryption key is the 32-character lower-case hex MD5 digest of the
                    // merchant key, not the merchant key itself.
                    string key = encrypt.MD5(config.PayKey).ToLower();
                    reqInfo = encrypt.AesDecrypt(reqInfo, key);

                    // A blank decryption result is treated as a failed notice.
                    if (!string.IsNullOrWhiteSpace(reqInfo) && !string.IsNullOrEmpty(reqInfo))
                    {
                        if (!CheckXmlString(reqInfo))
                        {
                            notifyInfo.Success = false;
                            notifyInfo.ReturnXml = BuildReturnXml("FAIL", "非法回调请求!");
                        }
                        else
                        {

                            XmlDocument reqDoc = GetXmDoc(reqInfo);

                            notifyInfo.OutRefundNo = GetXmlValue(reqDoc, "out_refund_no");
                            notifyInfo.OutTradeNo = GetXmlValue(reqDoc, "out_trade_no");
                            notifyInfo.RefundFee = GetXmlValue(reqDoc, "refund_fee").ConvertTo<long>();
                            notifyInfo.RefundId = GetXmlValue(reqDoc, "refund_id");
                            notifyInfo.RefundStatus = GetXmlValue(reqDoc, "refund_status");
                            notifyInfo.SuccessTime = GetXmlValue(reqDoc, "success_time");
                            notifyInfo.TotalFee = GetXmlValue(reqDoc, "total_fee").ConvertTo<long>();
                            notifyInfo.TransactionId = GetXmlValue(reqDoc, "transaction_id");

                            notifyInfo.ReturnXml = BuildReturnXml("SUCCESS", "OK");
                            notifyInfo.Success = true;
                        }
                    }
                    else
                    {
                        notifyInfo.Success = false;
                        notifyInfo.ReturnXml = BuildReturnXml("FAIL", "支付通知失败!");
                    }
                }
                else
                {
                    notifyInfo.Success = false;
                    notifyInfo.ReturnXml = BuildReturnXml("FAIL", "支付通知失败!");
                }
            }
            catch (Exception ex)
            {
                notifyInfo.Success = false;
                notifyInfo.ReturnXml = BuildReturnXml("FAIL", ex.Message);
            }

            // A decoded notice updates the refund record found by out_refund_no. RefundStatus
            // becomes Success only for SUCCESS; other statuses keep the stored status but still
            // record the notify time, the raw XML and success_time.
            if (notifyInfo.Success)
            {
                string outRefundNo = notifyInfo.OutRefundNo;

                var _wxStorage = ServicesContainer.GetService<IWxDbStorage>();
                var _refund = _wxStorage.GetRefundInfo(outRefundNo);

                if (_refund == null)
                {
                    SetOrderNotExists(notifyInfo);
                }
                else
                {
                    if (notifyInfo.RefundStatus == "SUCCESS")
                    {
                        _refund.RefundStatus = (int)RefundStatusType.Success;
                    }
                    _refund.RefundNotifyTime = DateTime.Now.ToShortTimeStamp();
                    _refund.RefundNotifyXml = notifyXml;
                    _refund.RefundSuccessTime = notifyInfo.SuccessTime;
                    _wxStorage.UpdateRefundInfo(_refund);

                    // Re-reading shows whether RefundNotifyXml was saved; if it is empty after the
                    // update, the reply becomes FAIL.
                    _refund = _wxStorage.GetRefundInfo(outRefundNo);
                    if (string.IsNullOrEmpty(_refund.RefundNotifyXml))
                    {
                        SetOrderUpdateFail(notifyInfo);
                    }
                }
            }

            return notifyInfo;
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 检验Xml字符串
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        protected bool CheckXmlString(string xml)
        {
            // Rejects empty input and any text containing either exact external-entity declaration
            // string; the notify and prepay paths run this before parsing.
            if (string.IsNullOrEmpty(xml))
            {
                return false;
            }

            if (xml.Contains("!ENTITY xxe SYSTEM"))
            {
                return false;
            }

            if (xml.Contains("!ENTITY % xxe SYSTEM"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// xml字符串转XmlDocument对象
        /// </summary>
        /// <param name="strXml"></param>
        /// <returns></returns>
        protected XmlDocument GetXmDoc(string strXml)
        {
            // A null XmlResolver stops LoadXml from resolving external DTDs or entities.
            XmlDocument document = new XmlDocument()
            {
                XmlResolver = null
            };
            // LoadXml throws XmlException on malformed text. The notify handlers turn that into a
            // FAIL reply; RequestPrepayId has no catch, so the exception reaches the sign caller.
            document.LoadXml(strXml);

            return document;
        }

        /// <summary>
        /// 获取节点内容
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        protected string GetXmlValue(XmlDocument xmlDocument, string nodeName)
        {
            string value = string.Empty;

            // A plain name used as the XPath matches only direct children of the root element; a
            // missing node yields an empty string, not null.
            var node = xmlDocument.DocumentElement.SelectSingleNode(nodeName);
            if (node != null)
            {
                value = node.InnerText;
            }

            return value;
        }

        /// <summary>
        /// 返回调用状态Xml
        /// </summary>
        /// <param name="returnCode"></param>
        /// <param name="returnMsg"></param>
        /// <returns></returns>
        protected string BuildReturnXml(string returnCode, string returnMsg)
        {
            // Worked case: ("SUCCESS", "OK") gives
            // <xml><return_code><![CDATA[SUCCESS]]></return_code><return_msg><![CDATA[OK]]></return_msg></xml>.
            StringBuilder returnXml = new StringBuilder();
            returnXml.Append("<xml>");
            returnXml.Append("<return_code><![CDATA[" + returnCode + "]]></return_code>");
            returnXml.Append("<return_msg><![CDATA[" + returnMsg + "]]></return_msg>");
            returnXml.Append("</xml>");

            return returnXml.ToString();
        }

        /// <summary>
        /// Rebuilds the string that the MD5 signature covers from every child of the root. Names
        /// are sorted by ArrayList.Sort, which uses culture-aware string comparison; sign and empty
        /// values are skipped, values are trimmed, and the key comes last.
        /// </summary>
        protected string ConvertXmlToString(string payKey, string xmlString)
        {
            StringBuilder builder = new StringBuilder();
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            try
            {
                XmlDocument document = new XmlDocument()
                {
                    XmlResolver = null
                };
                document.LoadXml(xmlString);
                XmlElement documentElement = document.DocumentElement;
                int count = documentElement.ChildNodes.Count;
                ArrayList list = new ArrayList();
                for (int i = 0; i < count; i++)
                {
                    string name = documentElement.ChildNodes[i].Name.Trim();
                    string innerText = documentElement.ChildNodes[i].InnerText.Trim();
                    // A repeated element name makes Dictionary.Add throw. Since nothing is
                    // appended until after sorting, the catch then returns an empty string, and
                    // the signature comparison fails.
                    dictionary.Add(name, innerText);
                    list.Add(name);
                }
                list.Sort();
                foreach (object fieldName in list)
                {
                    string fieldValue = dictionary[fieldName.ToString()];
                    if (!(fieldName.ToString().ToLower() == "sign") && ((fieldValue != null) && (fieldValue != "")))
                    {
                        builder.Append(fieldName.ToString().Trim() + "=" + fieldValue.Trim() + "&");
                    }
                }
                builder.Append("key=" + payKey.Trim());
            }
            catch (Exception)
            {
            }
            return builder.ToString();
        }

        /// <summary>
        /// These four helpers only mark the notice as failed and set its reply text; each callback
        /// handler returns the notice unchanged afterwards.
        /// </summary>
        internal void SetOrderNotExists(PayNotifyInfo notifyInfo)
        {
            notifyInfo.Success = false;
            notifyInfo.ReturnXml = BuildReturnXml("FAIL", "订单不存在！");
        }

        internal void SetOrderUpdateFail(PayNotifyInfo notifyInfo)
        {
            notifyInfo.Success = false;
            notifyInfo.ReturnXml = BuildReturnXml("FAIL", "订单状态更新失败");
        }

        internal void SetOrderNotExists(RefundNotifyInfo notifyInfo)
        {
            notifyInfo.Success = false;
            notifyInfo.ReturnXml = BuildReturnXml("FAIL", "订单不存在！");
        }

        internal void SetOrderUpdateFail(RefundNotifyInfo notifyInfo)
        {
            notifyInfo.Success = false;
            notifyInfo.ReturnXml = BuildReturnXml("FAIL", "订单状态更新失败");
        }


        #region 日志
        protected void AddLog(string className, string methodName, string msg, Exception data)
        {
        }
        #endregion
        #endregion
    }
}
