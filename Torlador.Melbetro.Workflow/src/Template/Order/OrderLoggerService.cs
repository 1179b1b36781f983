using System;

namespace Torlador.Melbetro.Workflow.Template.Order
{
    /// <summary>
    /// 订单日志记录服务。
    /// </summary>
    public class OrderLoggerService : Torlador.Melbetro.Core.BaseService, ILoggerService
    {
        /// <summary>
        /// 服务进程代理。
        /// </summary>
        public override Torlador.Melbetro.Core.ServiceLifeScope LifeScope
        {
            get
            {
                // Returns the default scope (one instance). The service is created with base(false) and is
                // only used in process.
                return default(Torlador.Melbetro.Core.ServiceLifeScope);
            }
        }

        public override Torlador.Melbetro.Core.IMonitorInfo GetMonitorInfo() => new Torlador.Melbetro.Core.MonitorInfo(this);

        /// <summary>
        /// 添加订单提交日志。
        /// </summary>
        /// <param name="obj"></param>
        public void AddSubmitLog(IOrder obj)
        {
            // These methods are named by string in the AfterAction attributes on OrderEntityBase,
            // so renaming one detaches its hook. Each writes a single console line.
            Console.WriteLine("-----订单提交:-----" + obj.PaySN);
        }

        /// <summary>
        /// 添加支付完成日志。
        /// </summary>
        /// <param name="obj"></param>
        public void AddPayLog(IOrder obj)
        {
            Console.WriteLine("-----支付完成:-----" + obj.PaySN);
        }

        /// <summary>
        /// 添加取消日志。
        /// </summary>
        /// <param name="obj"></param>
        public void AddCancelLog(IOrder obj)
        {
            Console.WriteLine("-----订单取消:-----" + obj.CancelText);
        }

        /// <summary>
        /// 添加申请退款日志。
        /// </summary>
        /// <param name="obj"></param>
        public void AddApplyRefundLog(IOrder obj)
        {
            Console.WriteLine("-----申请退款:-----" + obj.RefundText);
        }

        /// <summary>
        /// 添加同意退款日志。
        /// </summary>
        /// <param name="obj"></param>
        public void AddRefundYesLog(IOrder obj)
        {
            Console.WriteLine("-----同意退款:-----" + obj.PaySN);
        }

        /// <summary>
        /// 添加拒绝退款日志。
        /// </summary>
        /// <param name="obj"></param>
        public void AddRefundNoLog(IOrder obj)
        {
            Console.WriteLine("-----拒绝退款:-----" + obj.PaySN);
        }

        /// <summary>
        /// 添加发货日志。
        /// </summary>
        /// <param name="obj"></param>
        public void AddDelivereLog(IOrder obj)
        {
            Console.WriteLine("-----订单发货:-----" + obj.DeliverySN);
        }

        /// <summary>
        /// 添加确认收货日志。
        /// </summary>
        /// <param name="obj"></param>
        public void AddConfirmLog(IOrder obj)
        {
            // The close and completed logs below also print ConfirmTime, which DoConfirm sets just
            // before these hooks are listed to run.
            Console.WriteLine("-----确认收货:-----" + obj.ConfirmTime.ToString());
        }
        /// <summary>
        /// 添加关闭日志。
        /// </summary>
        /// <param name="obj"></param>
        public void AddCloseLog(IOrder obj)
        {
            Console.WriteLine("-----订单关闭:-----" + obj.ConfirmTime.ToString());
        }

        /// <summary>
        /// 添加完成日志。
        /// </summary>
        /// <param name="obj"></param>
        public void AddCompletedLog(IOrder obj)
        {
            Console.WriteLine("-----交易完成:-----" + obj.ConfirmTime.ToString());
        }

        /// <summary>
        /// 初始化订单日志记录服务。
        /// </summary>
        public OrderLoggerService() : base(false)
        { }
    }
}
