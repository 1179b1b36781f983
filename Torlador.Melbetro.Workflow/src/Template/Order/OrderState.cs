/*
 * Defines the order workflow as an enum whose attributes form a state machine over an IOrder. Each
 * state lists conditions on order fields that an order in that state meets. For example, an order
 * with PayTime set, and DeliveryTime, RefundId, CancelTime and ConfirmTime all null, meets the
 * Payed conditions. Paths give a display name, the target state and the IOrder method for the
 * step. So DoPay moves Submit to Payed, DoDelivere moves Payed to Delivered, and DoConfirm moves
 * Delivered to Completed. Every state logs enter and exit through IWfStateLogger.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.Path;
using Torlador.Melbetro.Workflow.State;
using System.ComponentModel;

namespace Torlador.Melbetro.Workflow.Template.Order
{
    /// <summary>
    /// Submit (0) is the start state. Canceled (1), Closed (7) and Completed (8) are end states and
    /// have no paths. RefundFail and DeliveredRefundFail carry WfSubState marks pointing to Payed
    /// and Delivered, and neither declares paths of its own.
    /// </summary>
    [WfEnumState((int)OrderState.Submit, new int[] { (int)OrderState.Canceled, (int)OrderState.Closed, (int)OrderState.Completed })]
    public enum OrderState
    {
        // A refund request from Payed or Delivered goes through DoApplyRefund to Refund, which
        // needs RefundId set and RefundState equal to 0. From Refund, DoRefundYes leads to Closed,
        // DoRefundNo returns to Payed and DoRefundNoAfterDelivered returns to Delivered. Example:
        // an order with PayTime and DeliveryTime set, RefundId set and RefundState -1 meets the
        // DeliveredRefundFail conditions, not those of Refund, since -1 is not 0. Refund does not
        // test DeliveryTime, so it covers refunds both before and after delivery.
        [Description("待支付")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("PayTime", OperatorType.IsNull)]
        [WfStateCondition("DeliveryTime", OperatorType.IsNull)]
        [WfStateCondition("CancelTime", OperatorType.IsNull)]
        [WfStateCondition("ConfirmTime", OperatorType.IsNull)]
        [WfEnumPath("支付", (int)Payed, "DoPay")]      
        [WfEnumPath("取消", (int)Canceled, "DoCancel")]
        Submit = 0,

        [Description("订单取消")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("PayTime", OperatorType.IsNull)]
        [WfStateCondition("DeliveryTime", OperatorType.IsNull)]
        [WfStateCondition("CancelTime", OperatorType.IsNotNull)]
        [WfStateCondition("ConfirmTime", OperatorType.IsNull)]
        Canceled = 1,

        [Description("待发货")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("PayTime", OperatorType.IsNotNull)]
        [WfStateCondition("DeliveryTime", OperatorType.IsNull)]
        [WfStateCondition("RefundId", OperatorType.IsNull)]
        [WfStateCondition("CancelTime", OperatorType.IsNull)]
        [WfStateCondition("ConfirmTime", OperatorType.IsNull)]
        [WfEnumPath("申请退款", (int)Refund, "DoApplyRefund")]
        [WfEnumPath("发货", (int)Delivered, "DoDelivere")]
        Payed = 2,

        [Description("退款-拒绝")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("PayTime", OperatorType.IsNotNull)]
        [WfStateCondition("DeliveryTime", OperatorType.IsNull)]
        [WfStateCondition("RefundId", OperatorType.IsNotNull)]
        [WfStateCondition("RefundState", OperatorType.LessThan, 0)]
        [WfStateCondition("CancelTime", OperatorType.IsNull)]
        [WfStateCondition("ConfirmTime", OperatorType.IsNull)]   
        [WfSubState((int)Payed)]
        RefundFail = 3,

        [Description("已发货")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("PayTime", OperatorType.IsNotNull)]
        [WfStateCondition("DeliveryTime", OperatorType.IsNotNull)]
        [WfStateCondition("RefundId", OperatorType.IsNull)]
        [WfStateCondition("CancelTime", OperatorType.IsNull)]
        [WfStateCondition("ConfirmTime", OperatorType.IsNull)]
        [WfEnumPath("申请退款", (int)Refund, "DoApplyRefund")]
        [WfEnumPath("确认", (int)Completed, "DoConfirm")]     
        Delivered = 4,

        [Description("退款/退货-拒绝")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("PayTime", OperatorType.IsNotNull)]
        [WfStateCondition("DeliveryTime", OperatorType.IsNotNull)]
        [WfStateCondition("RefundId", OperatorType.IsNotNull)]
        [WfStateCondition("RefundState", OperatorType.LessThan, 0)]
        [WfStateCondition("CancelTime", OperatorType.IsNull)]
        [WfStateCondition("ConfirmTime", OperatorType.IsNull)]
        [WfSubState((int)Delivered)]
        DeliveredRefundFail = 5,

        [Description("退款/退货中")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("PayTime", OperatorType.IsNotNull)]
        [WfStateCondition("RefundId", OperatorType.IsNotNull)]
        [WfStateCondition("RefundState", OperatorType.Equal, 0)]
        [WfStateCondition("CancelTime", OperatorType.IsNull)]
        [WfStateCondition("ConfirmTime", OperatorType.IsNull)]
        [WfEnumPath("同意", (int)Closed, "DoRefundYes")]
        [WfEnumPath("拒绝", (int)Delivered, "DoRefundNoAfterDelivered")]
        [WfEnumPath("拒绝", (int)Payed, "DoRefundNo")]
        Refund = 6,

        [Description("订单关闭")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("PayTime", OperatorType.IsNotNull)]
        [WfStateCondition("RefundTime", OperatorType.IsNotNull)]
        [WfStateCondition("RefundState", OperatorType.NotEqual, 0)]
        [WfStateCondition("ConfirmTime", OperatorType.IsNull)]
        Closed = 7,

        [Description("交易完成")]
        [WfStateEnterAction(typeof(IWfStateLogger), "AddStateEnterLog")]
        [WfStateExitAction(typeof(IWfStateLogger), "AddStateExitLog")]
        [WfStateCondition("PayTime", OperatorType.IsNotNull)]
        [WfStateCondition("DeliveryTime", OperatorType.IsNotNull)]
        [WfStateCondition("CancelTime", OperatorType.IsNull)]
        [WfStateCondition("ConfirmTime", OperatorType.IsNotNull)]      
        Completed = 8
    }
}
