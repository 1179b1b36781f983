/*
 * Parses and verifies a WeChat payment notification and prepares the XML reply to it. The internal
 * constructor does the work in order: it screens the text, chooses the signing key, requires
 * return_code and result_code to be SUCCESS, compares the notice's sign with an MD5 of its sorted
 * fields, and only then copies the payment fields and sets Success. Every path leaves a SUCCESS or
 * FAIL reply in ReturnXml. A caller can replace it through SetOrderNotExists or SetOrderUpdateFail
 * and reads it back with GetReturnXml.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;

namespace Torlador.Melbetro.Ladder.Wechat
{
    public class PayNotifyInfo : PayBase
    {
        public string TransactionId { get; set; }
        public string OutTradeNo { get; set; }
        /// <summary>
        /// Held as long here; SetPayNotify compares it with PayInfo's int TotalFee.
        /// </summary>
        public long TotalFee { get; set; }
        public string OpenId { get; set; }
        public string TimeEnd { get; set; }

        string ReturnXml { get; set; }
        public string NotifyXML { get; set; }

        /// <summary>
        /// Only the branch where the signatures match sets this to true.
        /// </summary>
        public bool Success { get; private set; }

        /// <summary>
        /// The ORM builds a model's type information through its public parameterless constructor.
        /// </summary>
        public PayNotifyInfo() { }

        internal PayNotifyInfo(string key, string notifyXML, System.Func<string, string, string> orderKey = null)
        {
            // Rejected text returns before PayKey or NotifyXML is set.
            if (!CheckXmlString(notifyXML))
            {
                this.Success = false;
                this.ReturnXml = BuildReturnXml("FAIL", "非法回调请求!");
                return;
            }

            this.PayKey = key;

            // Starts false, so branches that don't assign it, such as a failed result_code, still
            // report failure.
            this.Success = false;
            var encryptService = ServicesContainer.GetService<IEncryptService>(null);
            // The XML is parsed and signed as received, so any value that
            // contains a space is verified and stored with it.
            this.NotifyXML = notifyXML;
            try
            {
                var doc = GetXmDoc(this.NotifyXML);
                // The key of the order the notice names (its prepay was signed with it), else the given key.
                this.PayKey = orderKey?.Invoke(GetXmlValue(doc, "openid"), GetXmlValue(doc, "out_trade_no")) ?? key;

                if (GetXmlValue(doc, "return_code") == "SUCCESS")
                {
                    if (GetXmlValue(doc, "result_code") == "SUCCESS")
                    {
                        // Both sides of the comparison are uppercased, so letter case in the hex
                        // digest does not matter.
                        string sign = GetXmlValue(doc, "sign").ToUpper();

                        // Verifies the notice with the same sorted signing string, keyed with the
                        // PayKey above. Field values are read only after the signatures match.
                        if (encryptService.MD5(ConvertXmlToString(this.NotifyXML)).ToUpper() == sign)
                        {
                            this.TransactionId = GetXmlValue(doc, "transaction_id");
                            this.OutTradeNo = GetXmlValue(doc, "out_trade_no");
                            this.TotalFee = GetXmlValue(doc, "total_fee").ConvertTo<long>();
                            this.OpenId = GetXmlValue(doc, "openid");
                            this.AppId = GetXmlValue(doc, "appid");
                            this.MerchId = GetXmlValue(doc, "mch_id");
                            this.TimeEnd = GetXmlValue(doc, "time_end");

                            this.ReturnXml = BuildReturnXml("SUCCESS", "OK");
                            Success = true;
                        }
                        else
                        {
                            this.Success = false;
                            this.ReturnXml = BuildReturnXml("FAIL", "签名不一致!");
                        }
                    }
                    else
                    {
                        this.ReturnXml = BuildReturnXml("FAIL", "支付通知失败!");
                    }
                }
                else
                {
                    this.Success = false;
                    this.ReturnXml = BuildReturnXml("FAIL", "支付通知失败!");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, such as malformed XML from GetXmDoc, becomes a FAIL reply that
                // carries the exception message.
                this.Success = false;
                this.ReturnXml = BuildReturnXml("FAIL", ex.Message);
            }
        }

        /// <summary>
        /// Forces failure and replaces the reply, for a caller whose own order lookup finds no
        /// match; SetOrderUpdateFail does the same when the order update fails.
        /// </summary>
        internal void SetOrderNotExists()
        {
            this.Success = false;
            this.ReturnXml = BuildReturnXml("FAIL", "订单不存在！");
        }
        internal void SetOrderUpdateFail()
        {
            this.Success = false;
            this.ReturnXml = BuildReturnXml("FAIL", "订单状态更新失败");
        }

        public string GetReturnXml()
        {
            return this.ReturnXml;
        }
    }
}
