/*
 * Exposes WeChat Pay endpoints: two actions that return signed payment parameters for an order,
 * and two callbacks that receive payment and refund notifications. The sign actions require a
 * session, then ask IPayIntercepter for the order's sign arguments. They reject missing,
 * already-paid or openid-less orders with an error carrying the order number, and pass the
 * arguments to IWxPayService for signing. The callbacks read the raw XML body and let
 * IWxPayService parse it. They forward successful results to IPayIntercepter and write the
 * service's reply XML straight to the response.
 */
using System;
using System.Text;
using System.IO;

using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Service;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Ladder;
using Torlador.Ladder.Wechat.Core;

namespace Torlador.Ladder.Wechat.Controllers
{
    public class WxPayController : WxBaseController
    {
        #region 微信公众号获取微信JsApi支付参数
        /// <summary>
        /// 微信公众号获取微信JsApi支付参数
        /// </summary>
        /// <param name="payService"></param>
        /// <param name="ordersn">订单编号</param>
        /// <returns></returns>
        [ApiService("获取微信JsApi支付信息", false, apiLogEnable: true)]
        [PramaRule("ordersn", "订单编号", Max = 0, NotEmpty = false)]
        public object GetWxJsApiPayInfo(
            [Service] IPayIntercepter payIntercepter,
            [Service] IWxPayService payService, 
            string ordersn)
        {
            var session = GetSession();
            // Without a session there is no user to check the order against, so the request ends
            // with the no-session result.
            if(session == null) { return NoSessionRequest(); }

            var config = GetWechatAppConfig();
            // The arguments are built from the session, the order number and the base controller's
            // app config. The three checks below run in order, so an already-paid order with no
            // openid reports B0104, not B0105.
            var args = payIntercepter.GetWxAppPaySignArgs(session, ordersn, config);
            if (!args.OrderExists) {
                return new ErrorResult<ResultCode>(ResultCode.B0102, ordersn);
            }
            if(args.IsPayed)
            {
                return new ErrorResult<ResultCode>(ResultCode.B0104, ordersn);
            }
            if (string.IsNullOrEmpty(args.OpenId))
            {
                return new ErrorResult<ResultCode>(ResultCode.B0105, ordersn);
            }

            // signData is dynamic, so whatever object the service returns is wrapped as-is in
            // SuccessResult.
            dynamic signData = payService.GetWxJsApiPaySign(
                args.MerchId, args.PayKey, args.AppId, args.OpenId, args.OrderSn, 
                args.TotalFee, args.Body, args.NotifyUrl, args.Attach, args.ClientIp);
            // A null result from the signing service becomes error code 100 with an empty data
            // object.
            if (signData == null)
            {
                return new ErrorResult(100, "获取微信支付信息失败", new { });
            }
            return new SuccessResult(signData);
        }
        #endregion

        #region 微信小程序获取微信小程序支付参数
        /// <summary>
        /// 获取微信小程详支付参数
        /// </summary>
        /// <param name="payService"></param>
        /// <param name="ordersn">订单编号</param>
        /// <returns></returns>
        [ApiService("获取微信小程序支付信息", false, apiLogEnable: true)]
        [PramaRule("ordersn", "订单编号", Max = 0, NotEmpty = false)]
        public object GetWxAppPayInfo(
            [Service] IPayIntercepter payIntercepter,
            [Service] IWxPayService payService, string ordersn)
        {
            var session = GetSession();
            if (session == null) { return NoSessionRequest(); }

            var config = GetWechatAppConfig();
            // These are the same three checks as in the JS-API action, and only the signing call
            // below differs.
            var args = payIntercepter.GetWxAppPaySignArgs(session, ordersn, config);
            if (!args.OrderExists) {
                return new ErrorResult<ResultCode>(ResultCode.B0102, ordersn);
            }
            if(args.IsPayed)
            {
                return new ErrorResult<ResultCode>(ResultCode.B0104, ordersn);
            }
            if (string.IsNullOrEmpty(args.OpenId))
            {
                return new ErrorResult<ResultCode>(ResultCode.B0105, ordersn);
            }
            // GetWxAppPaySign takes the same ten arguments, in the same order, as
            // GetWxJsApiPaySign.
            dynamic signData = payService.GetWxAppPaySign(
                args.MerchId, args.PayKey, args.AppId, args.OpenId, args.OrderSn,
                args.TotalFee, args.Body, args.NotifyUrl, args.Attach, args.ClientIp);
            if (signData == null)
            {
                return new ErrorResult(100, "获取微信支付信息失败", new { });
            }
            return new SuccessResult(signData);
        }
        #endregion

        #region 支付结果通知
        /// <summary>
        /// 支付结果通知
        /// </summary>
        /// <param name="logger">日志服务</param>
        /// <param name="payService"></param>
        [ApiService("支付回调API", false, apiLogEnable: true)]
        public void PayNotify(
            [Logger] ILogService logger,
            [Service] IPayIntercepter payIntercepter, 
            [Service] IWxPayService payService)
        {
            // The notification arrives as the request body, which is read whole as UTF-8 text
            // before parsing.
            StreamReader sr = new StreamReader(Context.Request.InputStream, Encoding.UTF8);
            string content_xml = sr.ReadToEnd();
            sr.Close();
            // The parsed result carries the success flag and order fields, plus the ReturnXml that
            // is sent back in every case.
            var info = payService.GetPayNotifyInfo(content_xml);
            if (info.Success)
            {
                // Only successful notifications reach the interceptor, which gets the merchant
                // order number, the WeChat transaction id and this service's pay channel.
                payIntercepter.OnPayNotify(info.OutTradeNo, info.TransactionId, payService.PayChannel);
            }
            else
            {
                // On failure, both the reply and the raw body are logged at debug level, and no
                // order is updated.
                logger.Debug("支付回调处理失败：" + info.ReturnXml, 0, LogSource.System);
                logger.Debug(content_xml, 0, LogSource.System);              
            }
            // The reply is written in both branches, so the caller receives ReturnXml whether or
            // not processing succeeded.
            Context.Response.ContentType = "text/xml";
            Context.Response.Write(info.ReturnXml);
            // CompleteRequest skips the remaining ASP.NET pipeline events, and SetResponsed(true)
            // records on the context that the response was written here.
            Context.ApplicationInstance.CompleteRequest();
            Context.SetResponsed(true);
        }

        /// <summary>
        /// 支付结果查询
        /// </summary>
        /// <param name="logger">日志服务</param>
        /// <param name="payService"></param>
        [ApiService("查询支付结果", false, apiLogEnable: true)]
        [PramaRule("ordersn", "订单编号", Max = 0, NotEmpty = false)]
        public void PayQuery(
            [Logger] ILogService logger,
            [Service] IWxPayService payService,string ordersn)
        {

        }

        /// <summary>
        /// 退款结果通知
        /// </summary>
        /// <param name="logger">日志服务</param>
        [ApiService("退款回调API", false, apiLogEnable: true)]
        public void RefundNotify([Logger] ILogService logger, 
            [Service] IPayIntercepter payIntercepter,
            [Service] IWxPayService payService)
        {
            StreamReader sr = new StreamReader(Context.Request.InputStream, Encoding.UTF8);
            string content_xml = sr.ReadToEnd();
            sr.Close();
            // Refund notifications are parsed by GetRefundNotifyInfo, just as pay notifications
            // are parsed by GetPayNotifyInfo.
            var info = payService.GetRefundNotifyInfo(content_xml);
            if (info.Success)
            {
                // A valid notification whose status is not exactly "SUCCESS" is acknowledged but
                // not forwarded. DateTime.Parse throws on a SuccessTime it cannot read, and that
                // happens before the reply below is written.
                if (info.RefundStatus == "SUCCESS")
                    payIntercepter.OnRefundNotify(info.OutRefundNo, DateTime.Parse(info.SuccessTime));
            }
            else
            {
                logger.Debug("退款回调处理失败：" + info.ReturnXml, 0, LogSource.System);
                logger.Debug(content_xml, 0, LogSource.System);                
            }
            // As in PayNotify, ReturnXml is written as text/xml in both branches, and then the
            // request is completed and flagged as responded.
            Context.Response.ContentType = "text/xml";
            Context.Response.Write(info.ReturnXml);
            Context.ApplicationInstance.CompleteRequest();
            Context.SetResponsed(true);
        }

        /// <summary>
        /// 退款结果查询
        /// </summary>
        /// <param name="logger">日志服务</param>
        /// <param name="payService"></param>
        [ApiService("退款查询结果", false, apiLogEnable: true)]
        [PramaRule("refundno", "订单编号", Max = 0, NotEmpty = false)]
        public void RefundQuery(
            [Logger] ILogService logger,
            [Service] IWxPayService payService, string refundno)
        {

        }
        #endregion

    }
}
