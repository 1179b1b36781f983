/*
 * Serves WeChat payments: it builds client payment signatures, submits refunds, and handles
 * payment and refund callbacks. Every signing overload ends in PreparePayInfo or
 * PrepareExistingPayInfo. Overloads that lack credentials fill them in from the constructor's
 * values. Both methods load the order from ILadderDbSession by openId and outTradeNo, and
 * PreparePayInfo inserts a new order when none is stored. EnsurePrepayId then requests a prepay id
 * over HTTP once and saves it on the record. The callback handlers check the notice, write to the
 * stored record, and read it back so they can report a failed write in the reply.
 */
using System;
using Torlador.Melbetro.Ladder.Core;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using System.Security.Cryptography.X509Certificates;

namespace Torlador.Melbetro.Ladder.Wechat
{
    using Exception = System.Exception;
    public class PayService : BaseService, IPayService, IPayServiceBase
    {
        /// <summary>
        /// Returns the zero value of ServiceLifeScope, whatever member that is.
        /// </summary>
        public override ServiceLifeScope LifeScope
        {
            get
            {
                return default(ServiceLifeScope);
            }
        }

        /// <summary>
        /// No monitor information is exposed; callers always get null.
        /// </summary>
        public override IMonitorInfo GetMonitorInfo() => null;

        /// <summary>
        /// 支付渠道
        /// </summary>
        public PayChannelType PayChannel
        {
            get
            {
                return PayChannelType.Wechat;
            }
        }

        /// <summary>
        /// 商户号
        /// </summary>
        public string MerchId { get; private set; }

        /// <summary>
        /// 商户支付key
        /// </summary>
        public string PayKey { get; private set; }

        /// <summary>
        /// 应用Id
        /// </summary>
        public string AppId { get; private set; }

        /// <summary>
        /// The three credentials are the defaults for overloads that don't take them;
        /// SetPayNotifyInfo verifies a callback with the PayKey stored on its order, while
        /// SetRefundNotifyInfo always verifies callbacks with this PayKey.
        /// </summary>
        public PayService(string merchId, string payKey, string appId) : base(false)
        {
            MerchId = merchId;
            PayKey = payKey;
            AppId = appId;
        }

        /// <summary>
        /// Uses the service's own MerchId, PayKey and AppId.
        /// </summary>
        public object GetWxAppPaySign(string openId, string outTtradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp)
        {
            return GetWxAppPaySign(MerchId, PayKey, AppId, openId, outTtradeNo, totalFee, body, notifyUrl, attach, clientIp);
        }

        /// <summary>
        /// Validation, order lookup or creation, and the prepay request all happen in
        /// PreparePayInfo. The result is whatever PayInfo.GetAppPaySign builds from the prepared
        /// order.
        /// </summary>
        public object GetWxAppPaySign(string merchId, string payKey, string appId, string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp)
        {
            PayInfo payinfo = PreparePayInfo(merchId, payKey, appId, openId, outTradeNo, totalFee, body, notifyUrl, attach, clientIp);
            return payinfo.GetAppPaySign();
        }

        /// <summary>
        /// Uses the service's merchant number and PayKey with a caller-supplied appId.
        /// </summary>
        public object GetWxAppPaySign(string appId, string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp)
        {
            return GetWxAppPaySign(MerchId, PayKey, appId, openId, outTradeNo, totalFee, body, notifyUrl, attach, clientIp);
        }

        /// <summary>
        /// For an order that is already stored, so no fee, body or URL is needed. It throws when no
        /// order matches the openId and outTradeNo pair.
        /// </summary>
        public object GetWxAppPaySign(string openId, string outTradeNo)
        {
            PayInfo payinfo = PrepareExistingPayInfo(openId, outTradeNo);
            return payinfo.GetAppPaySign();
        }

        /// <summary>
        /// Prepares the order the same way as the app overload and also returns
        /// PayInfo.GetAppPaySign.
        /// </summary>
        public object GetWxJsApiPaySign(string merchId, string payKey, string appId, string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp)
        {
            PayInfo payinfo = PreparePayInfo(merchId, payKey, appId, openId, outTradeNo, totalFee, body, notifyUrl, attach, clientIp);
            return payinfo.GetAppPaySign();
        }

        public object GetWxJsApiPaySign(string appId, string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp)
        {
            return GetWxJsApiPaySign(MerchId, PayKey, appId, openId, outTradeNo, totalFee, body, notifyUrl, attach, clientIp);
        }

        /// <summary>
        /// Uses the service's own MerchId, PayKey and AppId.
        /// </summary>
        public object GetWxJsApiPaySign(string openId, string outTtradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp)
        {
            return GetWxJsApiPaySign(MerchId, PayKey, AppId, openId, outTtradeNo, totalFee, body, notifyUrl, attach, clientIp);
        }

        /// <summary>
        /// Same as the app overload for an existing order, and it returns the same GetAppPaySign
        /// result.
        /// </summary>
        public object GetWxJsApiPaySign(string openId, string outTradeNo)
        {
            PayInfo payinfo = PrepareExistingPayInfo(openId, outTradeNo);
            return payinfo.GetAppPaySign();
        }

        /// <summary>
        /// 校验参数，取得或创建支付单，并确保已取得预支付id
        /// </summary>
        private PayInfo PreparePayInfo(string merchId, string payKey, string appId, string openId, string outTradeNo, int totalFee, string body, string notifyUrl, string attach, string clientIp)
        {
            // payKey, appId and attach are not checked. clientIp is only checked below, when a new
            // order is created.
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
            if (totalFee <= 0)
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

            var ladderDbSessioin = ServicesContainer.GetService<ILadderDbSession>();
            // When an order already exists, it is used as stored. The totalFee, body, notifyUrl
            // and credentials passed in are ignored. For example, a second call with a different
            // fee still signs the stored order's prepay id.
            PayInfo payinfo = ladderDbSessioin.GetPayInfo(openId, outTradeNo);
            if (payinfo == null)
            {
                // Only new orders need a valid clientIp. An existing order is accepted even when
                // clientIp is null.
                if (!IpHelper.IsIp(clientIp))
                {
                    throw new Exception("参数clientIp不是有效的IP地址。");
                }
                payinfo = new PayInfo(merchId, payKey, appId, openId, outTradeNo, totalFee, body, notifyUrl, attach, clientIp);
                // The order is inserted before the prepay request. If the request fails, the
                // stored order has no PrepayId, and the next call for the same pair requests one
                // again.
                ladderDbSessioin.InsertPayInfo(payinfo);
            }

            EnsurePrepayId(payinfo);
            return payinfo;
        }

        /// <summary>
        /// 取得已有支付单，并确保已取得预支付id
        /// </summary>
        private PayInfo PrepareExistingPayInfo(string openId, string outTradeNo)
        {
            var ladderDbSessioin = ServicesContainer.GetService<ILadderDbSession>();
            PayInfo payinfo = ladderDbSessioin.GetPayInfo(openId, outTradeNo);
            if (payinfo == null)
            {
                throw new Exception("支付单信息不存在");
            }

            EnsurePrepayId(payinfo);
            return payinfo;
        }

        private void EnsurePrepayId(PayInfo payinfo)
        {
            // A prepay id is requested only when none is stored, so repeated signing calls reuse
            // the same id.
            if (string.IsNullOrEmpty(payinfo.PrepayId))
            {
                RequestPrepayId(payinfo);
            }
            // Still empty after the request means the gateway gave no prepay id. The exception
            // message is the record's PrepayIdXml.
            if (string.IsNullOrEmpty(payinfo.PrepayId))
            {
                throw new Exception(payinfo.PrepayIdXml);
            }
        }

        /// <summary>
        /// Blocks on HttpPostAsync through .Result. The record is saved after SetPrepayXml, whether
        /// or not a prepay id was parsed.
        /// </summary>
        private void RequestPrepayId(PayInfo info)
        {
            //第一次取得预支付id
            string strPost = info.GetPrepayPostData();
            //发送请求
            string strReturnXml = HttpPostAsync(info.OrderUrl, strPost).Result.Respone;
            //解析预支付数据
            info.SetPrepayXml(strReturnXml);

            var ladderDbSessioin = ServicesContainer.GetService<ILadderDbSession>();
            ladderDbSessioin.UpdatePayInfo(info);
        }

        public PayNotifyInfo SetPayNotifyInfo(string notifyXml)
        {
            // The callback is verified with the PayKey stored on its order, which an overload may
            // have placed under another merchant key; with this service's own PayKey when none is stored.
            PayNotifyInfo result = new PayNotifyInfo(PayKey, notifyXml, (openId, outTradeNo) => ServicesContainer.GetService<ILadderDbSession>().GetPayInfo(openId, outTradeNo)?.PayKey);
            // Only a notice that PayNotifyInfo accepted is written to the order. Any other notice
            // is returned with the reply it already holds.
            if (result.Success)
            {
                string outTradeNo = result.OutTradeNo;
                string openId = result.OpenId;
                var ladderDbSessioin = ServicesContainer.GetService<ILadderDbSession>();

                PayInfo payinfo = ladderDbSessioin.GetPayInfo(openId, outTradeNo);

                if (payinfo == null)
                {
                    result.SetOrderNotExists();
                }
                else
                {
                    // The raw notice and transaction id overwrite what is stored, so a repeated
                    // notice writes the same values again.
                    payinfo.NotifyXml = notifyXml;
                    //更新交易单号
                    payinfo.TransactionId = result.TransactionId;
                    ladderDbSessioin.UpdatePayInfo(payinfo);
                    //更新失败
                    payinfo = ladderDbSessioin.GetPayInfo(openId, outTradeNo);
                    // Reads the order back to confirm the write. An empty or different
                    // TransactionId marks the reply as a failed update.
                    if (string.IsNullOrEmpty(payinfo.TransactionId) || payinfo.TransactionId != result.TransactionId)
                    {
                        result.SetOrderUpdateFail();
                    }

                }

            }
            return result;

        }
        /// <summary>
        /// Validates its inputs, checks the refund amount against the order, creates or reuses the
        /// refund record, and posts it with the client certificate. outRefundNo and reason are not
        /// validated.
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
            var ladderDbSessioin = ServicesContainer.GetService<ILadderDbSession>();
            PayInfo payinfo = ladderDbSessioin.GetPayInfo(openId, outTtradeNo);
            if (payinfo == null)
            {
                throw new Exception("原订单不存在");
            }
            // Example: TotalFee 100 and TotalRefundFee 30. A refundFee of 80 gives 110 and throws;
            // a refundFee of 70 is allowed.
            if (refundFee + payinfo.TotalRefundFee > payinfo.TotalFee)
            {
                throw new Exception("总退款金额不得大于订单总金额");//减少请求数据
            }
         
            // The refund record is looked up by its refund number. When one exists, it is sent
            // again unchanged, with its stored RefundFee, reason and nonce; refundFee still goes
            // into TotalRefundFee.
            RefundInfo refundinfo = ladderDbSessioin.GetRefundInfo(outRefundNo);
            if (refundinfo == null)
            {
                //创建
                refundinfo = new RefundInfo();
                // The refund copies the credentials stored on the order, not this service's, so it
                // is signed with the order's PayKey.
                refundinfo.AppId = payinfo.AppId;
                refundinfo.MerchId = payinfo.MerchId;
                refundinfo.PayKey = payinfo.PayKey;
                refundinfo.OutTradeNo = payinfo.OutTradeNo;
                refundinfo.OpenId = payinfo.OpenId;
                refundinfo.TransactionId = payinfo.TransactionId;
                refundinfo.OutRefundNo = outRefundNo;
                refundinfo.TotalFee = payinfo.TotalFee;
                refundinfo.RefundFee = refundFee;
                refundinfo.RefundRemark = reason;
                refundinfo.RefundNotifyUrl = notifyUrl;

                // Inserted before the request, so a retry with the same outRefundNo finds this
                // record and resends it.
                ladderDbSessioin.InsertRefundInfo(refundinfo);

                // Only a new refund sets the order's Remark. The order is saved afterwards on both
                // the failure and the success path.
                payinfo.Remark = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "退款";
            }

            //发送退款请求数据
            string strPost = refundinfo.GetRefundPostData();
            // Loads the certificate with its private key, stored in the machine key set and
            // persisted.
            X509Certificate2 cert = new X509Certificate2(certFile, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
            //发送请求
            string strReturnXml = HttpPostAsync(refundinfo.RefundUrl, strPost, cert).Result.Respone;
            //解析
            string msg = "";
            // SetRefundReturnInfo saves the refund record itself. For a record already marked
            // Success, it returns true without parsing.
            bool result = refundinfo.SetRefundReturnInfo(strReturnXml, out msg);
            refundinfo.Remark = msg;
            // On failure, TotalRefundFee is left unchanged, the order is saved with its Remark,
            // and the gateway message is thrown.
            if (!result)
            {
                ladderDbSessioin.UpdatePayInfo(payinfo);
                throw new Exception(msg);

            }
            payinfo.TotalRefundFee = payinfo.TotalRefundFee + refundFee;
            ladderDbSessioin.UpdatePayInfo(payinfo);

            return result;
        }

        /// <summary>
        /// Decrypts the notice with this service's PayKey. It then records the notice on the stored
        /// refund, found by its refund number, and reads it back to confirm the write.
        /// </summary>
        public RefundNotifyInfo SetRefundNotifyInfo(string notifyXml)
        {
            RefundNotifyInfo result = new RefundNotifyInfo(PayKey, notifyXml);
            if (result.Success)
            {
                string refundNo = result.OutRefundNo;
                var ladderDbSessioin = ServicesContainer.GetService<ILadderDbSession>();
                RefundInfo refundinfo = ladderDbSessioin.GetRefundInfo(refundNo);
                if (refundinfo == null)
                {
                    result.SetOrderNotExists();
                }
                else
                {
                    //修改退款状态
                    // The record is marked successful only when the notice reports SUCCESS.
                    if (result.RefundStatus == "SUCCESS")
                        refundinfo.RefundStatus = RefundStatusType.Success;
                    // The notify time, raw notice and success time are written for every decrypted
                    // notice, whatever its status.
                    refundinfo.RefundNotifyTime = DateTime.Now.ToShortTimeStamp();
                    refundinfo.RefundNotifyXml = notifyXml;
                    refundinfo.RefundSuccessTime = result.SuccessTime;
                    ladderDbSessioin.UpdateRefundInfo(refundinfo);
                    //更新失败
                    refundinfo = ladderDbSessioin.GetRefundInfo(refundNo);
                    // An empty RefundNotifyXml after the re-read means the update was not stored,
                    // so the reply is marked as a failed update.
                    if (string.IsNullOrEmpty(refundinfo.RefundNotifyXml))
                    {
                        result.SetOrderUpdateFail();
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// The body is empty, so calls have no effect.
        /// </summary>
        protected void AddLog(string className, string methodName, string msg, Exception data)
        {
        }

    }
}
