/*
 * Service contract for recording when a data object enters, executes in or exits a workflow state.
 * WfStateDbLoggerService implements it.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Core
{
    public interface IWfStateLogger:IService
    {
        void AddStateEnterLog(object data, IWfState state);
        void AddStateExitLog(object data, IWfState state);
        void AddStateExecuteLog(object data, IWfState state);
    }
}
