/*
 * Declares the order that OrderState's conditions read. It carries nullable times for pay,
 * delivery, cancel, confirm and refund, the refund id and refund state, and the operations named
 * by OrderState paths such as DoPay and DoCancel. IPayApi is a service that checks an order's
 * payment result.
 */
using System;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Path;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Template.Order
{
    public interface IOrder  {
        string BuyerId { set; get; }
        string CancelText { set; get; }
        DateTime? CancelTime { set; get; }
        DateTime? ConfirmTime { set; get; }
        string DeliveryCo { set; get; }
        string DeliverySN { set; get; }
        DateTime? DeliveryTime { set; get; }
        string PaySN { set; get; }
        string PayType { set; get; }
        DateTime? PayTime { set; get; }
        DateTime? PayValidateTime { set; get; }
        string RefundId { set; get; }
        /// <summary>
        /// OrderState reads 0 as a pending refund and a value below 0 as refused. Any nonzero value
        /// together with a set RefundTime reads as closed.
        /// </summary>
        int RefundState { set; get; }             
        string RefundText { set; get; }
        DateTime? RefundTime { set; get; }       
        string SN { set; get; }
     
        void DoApplyRefund(string refundId);
        void DoApplyRefundAfterDelivered(string refundId);
        void DoCancel(string reason);       
        void DoConfirm();
        void DoDelivere(string deliveryCo, string deliverySn);
        void DoPay(string payType, string paySn);
        void DoRefundNo();
        void DoRefundNoAfterDelivered();
        void DoRefundYes();
        string GetKey();
        string GetProjectId();
        void LogicDelete();
    }

    public interface IPayApi:IService
    {
        void ValidatePayResult(IOrder order);
    }
}
