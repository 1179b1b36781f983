/*
 * An abstract order entity whose event methods declare order state transitions through attributes;
 * subclasses supply storage for every property. WfEventMethod on each action names a source and
 * target OrderState, for example DoPay goes from Submit to Payed and DoRefundNo from Refund to
 * Payed. AfterAction attributes name an ILoggerService method and Save for each action, and DoPay
 * also names IPayApi.ValidatePayResult as a BeforeAction. The method bodies only set order fields,
 * or, in DoDelivere, throw. The static constructor registers a console-writing OrderLoggerService
 * when no ILoggerService exists yet.
 */
using Torlador.Melbetro.AOP;
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Path;
using Torlador.Melbetro.Workflow.State;
using System;

namespace Torlador.Melbetro.Workflow.Template.Order
{
    /// <summary>
    /// 电商系统中，常见的订单状态。
    /// </summary>
    public enum OrderState
    {
        // 提交
        Submit,
        // 支付
        Payed,
        // 发货
        Delivered,
        // 退货申请中
        Refund,
        // 交易完成
        Completed,
        // 取消
        Canceled,
        // 关闭
        Closed
    }

    /// <summary>
    /// 电商订单实体基类。
    /// 通过状态和事件驱动实体状态变迁。
    /// </summary>
    [WfStateInterpreter(typeof(OrderState), OrderState.Submit, OrderState.Canceled, OrderState.Closed, OrderState.Completed)]
    [WfActionEntity(typeof(Model.WfEntityModel))]
    public abstract class OrderEntityBase : Torlador.Melbetro.AOP.ActionEntityBase, IOrder
    {
        /// <summary>
        /// This class reads and writes all order data only through these abstract accessors, so
        /// every subclass must back them with real storage.
        /// </summary>
        public abstract long Id { get; set; }

        /// <summary>
        /// 订单编号。
        /// </summary>
        public abstract string Key { get; set; }

        /// <summary>
        /// 客户编号。
        /// </summary>
        public abstract string BuyerId { get; set; }

        /// <summary>
        /// 取消说明。
        /// </summary>
        public abstract string CancelText { get; set; }

        /// <summary>
        /// 取消时间。
        /// </summary>
        public abstract DateTime? CancelTime { get; set; }

        /// <summary>
        /// 确认收货时间。
        /// </summary>
        public abstract DateTime? ConfirmTime { get; set; }

        /// <summary>
        /// 交付公司。
        /// </summary>
        public abstract string DeliveryCo { get; set; }

        /// <summary>
        /// 交付单号。
        /// </summary>
        public abstract string DeliverySN { get; set; }

        /// <summary>
        /// 交付时间。
        /// </summary>
        public abstract DateTime? DeliveryTime { get; set; }

        /// <summary>
        /// 支付订单编号。
        /// </summary>
        public abstract string PaySN { get; set; }

        /// <summary>
        /// 支付类型。
        /// </summary>
        public abstract string PayType { get; set; }

        /// <summary>
        /// 支付验证时间。
        /// 该时间点后支付确认该订单信息。
        /// </summary>
        public abstract DateTime? PayValidateTime { get; set; }

        /// <summary>
        /// 支付时间。
        /// </summary>
        public abstract DateTime? PayTime { get; set; }

        /// <summary>
        /// 退款单号。
        /// </summary>
        public abstract string RefundId { get; set; }

        /// <summary>
        /// 退货单状态。
        /// </summary>
        public abstract int RefundState { get; set; }

        /// <summary>
        /// 退货说明。
        /// </summary>
        public abstract string RefundText { get; set; }

        /// <summary>
        /// 退货时间。
        /// </summary>
        public abstract DateTime? RefundTime { get; set; }

        /// <summary>
        /// 商品编号。
        /// </summary>
        public abstract string SN { get; set; }

        /// <summary>
        /// 获取订单键值（即订单编号）。
        /// </summary>
        /// <returns></returns>
        public override string GetKey()
        {
            // Key is returned as stored, so it is null or empty until the subclass sets it.
            return Key;
        }

        /// <summary>
        /// 保存信息。
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// 获取项目标识。
        /// </summary>
        /// <returns></returns>
        public abstract string GetProjectId();

        /// <summary>
        /// 逻辑删除。
        /// </summary>
        public abstract void LogicDelete();

        /// <summary>
        /// 订单处理实体类型的初始化。
        /// </summary>
        static OrderEntityBase()
        {
            // This runs once, before the type is first used, and adds a logger only when none is
            // registered, so an ILoggerService added earlier stays in place.
            if (ServicesContainer.GetService<ILoggerService>() == null)
            {
                // OrderLoggerService writes each log line to the console.
                ServicesContainer.AddService(new OrderLoggerService());
            }
        }

        /// <summary>
        /// 初始化订单实体。
        /// </summary>
        public OrderEntityBase()
        { }

        /// <summary>
        /// 支付动作。
        /// </summary>
        /// <param name="payType"></param>
        /// <param name="paySn"></param>
        [BeforeAction(typeof(IPayApi), "ValidatePayResult")]
        [WfEventMethod("支付", "DoPay", "Submit", "Payed", typeof(IOrder), null)]
        [AfterAction(typeof(ILoggerService), "AddPayLog")]
        [AfterAction("Save")]
        public void DoPay(string payType, string paySn)
        {
            // The body only records the payment. Validation and logging are named in the
            // attributes above.
            PayType = payType;
            // DateTime.Now is local time, like the other timestamps this class sets.
            PayTime = DateTime.Now;
            PaySN = paySn;
        }

        /// <summary>
        /// 发起取消。
        /// </summary>
        /// <param name="reason"></param>
        [WfEventMethod("取消", "DoCancel", "Submit", "Canceled", typeof(IOrder), null)]
        [AfterAction(typeof(ILoggerService), "AddCancelLog")]
        [AfterAction("Save")]
        public void DoCancel(string reason)
        {
            // Cancelling is declared only from Submit, so a paid order has no cancel path here.
            CancelTime = DateTime.Now;
            CancelText = reason;
        }

        /// <summary>
        /// 发货。
        /// 已支付情况下才可发货。
        /// </summary>
        /// <param name="deliveryCo"></param>
        /// <param name="deliverySn"></param>
        [WfEventMethod("发货", "DoDelivere", "Payed", "Delivered", typeof(IOrder), null)]
        [AfterAction(typeof(ILoggerService), "AddDelivereLog")]
        [AfterAction("Save")]
        public void DoDelivere(string deliveryCo, string deliverySn)
        {
            // Shipping needs PayValidateTime to have a value later than DateTime.MinValue. If it
            // is null or equal to MinValue, the method throws. DoPay does not set this value, so a
            // paid order can ship only after it has been set some other way.
            if (PayValidateTime.HasValue)
            {
                if (PayValidateTime.Value > DateTime.MinValue)
                {
                    DeliveryTime = DateTime.Now;
                    DeliveryCo = deliveryCo;
                    DeliverySN = deliverySn;
                    // Returning here skips the exception below.
                    return;
                }
            }
            // When it throws, no delivery field has been changed.
            throw new Exception("支付结果待确认，暂不可发货。");
        }

        /// <summary>
        /// 申请退款。
        /// </summary>
        /// <param name="refundId"></param>
        [WfEventMethod("申请退款", "DoApplyRefund", "Payed", "Refund", typeof(IOrder), null)]
        [AfterAction(typeof(ILoggerService), "AddApplyRefundLog")]
        [AfterAction("Save")]
        public void DoApplyRefund(string refundId)
        {
            // Refund from Payed; DoApplyRefundAfterDelivered does the same from Delivered, and
            // both name the same log method.
            RefundTime = DateTime.Now;
            RefundId = refundId;
        }

        /// <summary>
        /// 申请退货。
        /// </summary>
        /// <param name="refundId"></param>
        [WfEventMethod("申请退货/退款", "DoApplyRefundAfterDelivered", "Delivered", "Refund", typeof(IOrder), null)]
        [AfterAction(typeof(ILoggerService), "AddApplyRefundLog")]
        [AfterAction("Save")]
        public void DoApplyRefundAfterDelivered(string refundId)
        {
            // Both refund requests set the same fields and lead to Refund, so Refund no longer
            // shows whether the order had shipped.
            RefundTime = DateTime.Now;
            RefundId = refundId;
        }

        /// <summary>
        /// 同意退款。
        /// </summary>
        [WfEventMethod("同意退款", "DoRefundYes", "Refund", "Closed", typeof(IOrder), null)]
        [AfterAction(typeof(ILoggerService), "AddRefundYesLog")]
        [AfterAction(typeof(ILoggerService), "AddCloseLog")]
        [AfterAction("Save")]
        public void DoRefundYes()
        {
            // RefundState is 1 for an accepted refund and -1 for a rejected one; it stays at the
            // int default of 0 until either is set. Acceptance is declared as leading to Closed.
            RefundState = 1;
        }

        /// <summary>
        /// 拒绝退款。
        /// </summary>
        [WfEventMethod("拒绝退款", "DoRefundNoAfterDelivered", "Refund", "Delivered", typeof(IOrder), null)]
        [AfterAction(typeof(ILoggerService), "AddRefundNoLog")]
        [AfterAction("Save")]
        public void DoRefundNoAfterDelivered()
        {
            // This rejection is declared as going from Refund back to Delivered.
            RefundState = -1;
        }

        /// <summary>
        /// 拒绝退款。
        /// </summary>
        [WfEventMethod("拒绝退款", "DoRefundNo", "Refund", "Payed", typeof(IOrder), null)]
        [AfterAction(typeof(ILoggerService), "AddRefundNoLog")]
        [AfterAction("Save")]
        public void DoRefundNo()
        {
            // This rejection sets the same value, but its declared target is Payed rather than
            // Delivered.
            RefundState = -1;
        }

        /// <summary>
        /// 确认收货。
        /// 商家或卖家确认收货。
        /// </summary>
        [WfEventMethod("确认收货", "DoConfirm", "Delivered", "Completed", typeof(IOrder), null)]
        [AfterAction(typeof(ILoggerService), "AddConfirmLog")]
        [AfterAction(typeof(ILoggerService), "AddCompletedLog")]
        [AfterAction("Save")]
        public void DoConfirm()
        {
            // Confirming is declared as going from Delivered to Completed, and it names both the
            // confirm log and the completed log.
            ConfirmTime = DateTime.Now;
        }
    }
}
