/*
 * Declares the service that logs entering, executing and exiting a state. The enum state
 * attributes name its enter and exit methods.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Engine
{
    public interface IWfStateLogger : IService
    {
        void AddStateEnterLog(object data, IWfState state);
        void AddStateExitLog(object data, IWfState state);
        void AddStateExecuteLog(object data, IWfState state);
    }
}
