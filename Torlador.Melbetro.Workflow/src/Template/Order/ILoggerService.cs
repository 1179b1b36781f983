/*
 * Declares the order logging service, with one method per order operation, each taking the order.
 * Most names match IOrder's Do methods, such as AddPayLog for DoPay. Submit, close and completed
 * also have logs.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Template.Order
{
    public interface ILoggerService:IService
    {
        void AddSubmitLog(IOrder obj);
        void AddApplyRefundLog(IOrder obj);
        void AddCancelLog(IOrder obj);
        void AddConfirmLog(IOrder obj);       
        void AddDelivereLog(IOrder obj);
        void AddPayLog(IOrder obj);
        void AddRefundNoLog(IOrder obj);
        void AddRefundYesLog(IOrder obj);        
        void AddCloseLog(IOrder obj);
        void AddCompletedLog(IOrder obj);
    }
}
