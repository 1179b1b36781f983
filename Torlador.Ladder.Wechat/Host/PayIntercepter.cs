using System;
using Torlador.Ladder.Wechat.Core;
using Torlador.Ladder.Wechat.Models;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Web.Core;

namespace Torlador.Ladder.Wechat.Host
{
    /// <summary>
    /// The program's side of the plug-in's pay hook (IPayIntercepter): the program's orders are the plug-in's pay records
    /// (vx_pay_info through IWxDbStorage). An order is the record of the order number for the signed-in user, whose
    /// session user id is the Wechat open id; it is paid once a verified pay notice has given it a transaction id.
    /// </summary>
    public class PayIntercepter : BaseService, IPayIntercepter
    {
        public PayIntercepter() : base(false) { }

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public PaySignArgs GetWxJsPaySignArgs(ISession session, string orderSn, IWechatConfig config) => GetPaySignArgs(session, orderSn, config);

        public PaySignArgs GetWxAppPaySignArgs(ISession session, string orderSn, IWechatConfig config) => GetPaySignArgs(session, orderSn, config);

        PaySignArgs GetPaySignArgs(ISession session, string orderSn, IWechatConfig config)
        {
            var args = new PaySignArgs { OrderSn = orderSn, OpenId = session.UserId };
            IWxPayInfo order = ServicesContainer.GetService<IWxDbStorage>().GetPayInfo(session.UserId, orderSn);
            args.OrderExists = order != null;
            if (order == null)
            {
                return args;
            }
            args.IsPayed = !string.IsNullOrEmpty(order.TransactionId);
            // the Wechat app of the request (its vx_config row) signs the payment; the record's own otherwise
            args.AppId = config != null ? config.AppId : order.AppId;
            args.MerchId = config != null ? config.MerchId : order.MerchId;
            args.PayKey = config != null ? config.PayKey : order.PayKey;
            args.TotalFee = order.TotalFee;
            args.Body = order.Body;
            args.NotifyUrl = order.NotifyUrl;
            args.Attach = order.Attach;
            args.ClientIp = order.ClientIp;
            return args;
        }

        /// <summary>
        /// The pay service has stored the notice and the transaction id on the order; the program notes when it was paid.
        /// </summary>
        public void OnPayNotify(string orderSn, string transactionId, PayChannelType payChannel)
        {
            var storage = ServicesContainer.GetService<IWxDbStorage>();
            VxPayInfo order = MyType.GetObject<VxPayInfo>(storage.DBSession, null, o => o.OutTradeNo == orderSn && o.TransactionId == transactionId);
            if (order != null)
            {
                order.NotifyTime = DateTime.Now.ToShortTimeStamp();
                storage.UpdatePayInfo(order);
            }
            Logger?.Info($"订单({orderSn})已支付：{payChannel} {transactionId}", "", 0, LogSourceType.BLL);
        }

        public void OnRefundNotify(string refundSn, DateTime dateTime)
        {
            Logger?.Info($"退款({refundSn})已完成：{dateTime:yyyy-MM-dd HH:mm:ss}", "", 0, LogSourceType.BLL);
        }
    }
}
