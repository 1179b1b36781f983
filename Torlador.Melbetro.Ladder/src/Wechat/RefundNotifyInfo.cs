/*
 * Decodes a WeChat refund callback and prepares the XML reply that GetReturnXml hands back. The
 * constructor checks the outer XML and reads appid and mch_id. It then AES-decrypts req_info with
 * a key derived from PayKey and fills the refund fields from the inner XML. Success becomes true
 * only when the decrypted content parses. PayService can later set it back to false through
 * SetOrderNotExists or SetOrderUpdateFail, each of which also replaces the reply.
 */
using System;
using System.Xml;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;

namespace Torlador.Melbetro.Ladder.Wechat
{
    using Exception = System.Exception;
    public class RefundNotifyInfo:PayBase
    {
        public string TransactionId { get; set; }
        public string OutTradeNo { get; set; }
        public string OutRefundNo { get; set; }
        public long TotalFee { get; set; }
        public long RefundFee { get; set; }
        public string RefundId { get; set; }
        public string RefundStatus { get; set; }
        public string SuccessTime { get; set; }

        private string ReturnXml { get; set; }
        public string NotifyXML { get; set; }

        public bool Success { get; private set; }
        /// <summary>
        /// The ORM builds a model's type information through its public parameterless constructor.
        /// </summary>
        public RefundNotifyInfo() { }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="notifyXML"></param>
        /// <param name="key"></param>
        internal RefundNotifyInfo(string key,string notifyXML)
        {
            // When the outer XML fails CheckXmlString, the method returns before PayKey or
            // NotifyXML is set.
            if (!CheckXmlString(notifyXML))
            {
                this.Success = false;
                ReturnXml = BuildReturnXml("FAIL", "非法回调请求!");
                return;
            }

             PayKey=key;
             Success = false;
             IEncryptService encryptService=ServicesContainer.GetService<IEncryptService>();

            // Every space is removed before parsing, including spaces inside values.
            this.NotifyXML = notifyXML.Replace(" ", "");
            try
            {
                XmlDocument xmlDoc = GetXmDoc(NotifyXML);
                string return_code = GetXmlValue(xmlDoc, "return_code");
                if (return_code != null && return_code == "SUCCESS")
                {
                    AppId = GetXmlValue(xmlDoc, "appid");
                    MerchId = GetXmlValue(xmlDoc, "mch_id");
                    string req_info = GetXmlValue(xmlDoc, "req_info");
                        bool isbase64 = StringHelper.IsBase64(req_info);
                    //加密钥匙MD5
                    key =encryptService.MD5( PayKey ).ToLower();
                        req_info = encryptService.AesDecrypt(req_info, key);
                        if (!string.IsNullOrWhiteSpace(req_info) && !string.IsNullOrEmpty(req_info))
                        {
                            // The decrypted payload is checked again before it is parsed as XML.
                            if (!CheckXmlString(req_info))
                            {
                                Success = false;
                                this.ReturnXml = BuildReturnXml("FAIL", "非法回调请求!");
                                return;
                            }
                            XmlDocument err_doc = GetXmDoc(req_info);
                            OutRefundNo = GetXmlValue(err_doc, "out_refund_no");
                            OutTradeNo = GetXmlValue(err_doc, "out_trade_no");
                            // refund_fee and total_fee are converted to long with ConvertTo.
                            RefundFee = GetXmlValue(err_doc, "refund_fee").ConvertTo<long>();
                            RefundId = GetXmlValue(err_doc, "refund_id");
                            RefundStatus = GetXmlValue(err_doc, "refund_status");
                            SuccessTime = GetXmlValue(err_doc, "success_time");
                            TotalFee = GetXmlValue(err_doc, "total_fee").ConvertTo<long>();
                            TransactionId = GetXmlValue(err_doc, "transaction_id");

                            // Tells the sender the notice was received.
                            ReturnXml = BuildReturnXml("SUCCESS", "OK");
                            Success = true;
                        }

                        else
                        {

                            Success = false;
                            ReturnXml = BuildReturnXml("FAIL", "支付通知失败!");
                        }

                }
                else 
                {

                    // A return_code other than SUCCESS, or a missing one, ends here with a FAIL
                    // reply.
                    Success = false;
                    ReturnXml = BuildReturnXml("FAIL", "支付通知失败!");
                }


            }
            catch (Exception ex)
            {
                
                 Success = false;
                 // Any exception during parsing or decryption becomes a FAIL reply that carries
                 // the exception message.
                 ReturnXml = BuildReturnXml("FAIL", ex.Message);
            }

        }
        /// <summary>
        /// 设置订单不存在
        /// </summary>
        internal void SetOrderNotExists()
        {
            // Called by PayService when no refund record matches OutRefundNo.
            this.Success = false;
            this.ReturnXml = BuildReturnXml("FAIL", "订单不存在！");
        }
        /// <summary>
        /// 设置订单状态更新失败
        /// </summary>
        internal void SetOrderUpdateFail()
        {
            // Called by PayService when re-reading the record shows the notice was not saved.
            this.Success = false;
            this.ReturnXml = BuildReturnXml("FAIL", "订单状态更新失败");
        }
        /// <summary>
        /// 返回处理结果，以便微信后续不要再重发通知
        /// </summary>
        /// <returns></returns>
        public string GetReturnXml()
        {
            // Null only if no constructor path set a reply, which happens when the parameterless
            // constructor is used.
            return ReturnXml;
        }
    }
}
