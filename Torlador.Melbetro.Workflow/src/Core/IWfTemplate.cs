/*
 * A workflow template: a code, a name and a model type, the state interpreter for its states, and
 * actions that can be added and looked up by name.
 */
using System;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Core
{
    public interface IWfTemplate<T>
    {
        Type ModelType { get; set; }
        String Code { get; set; }
        String Name { get; set; }
        IWfStateInterpreter StateMachine { get; }
        IWfAction<T, object[]>[] Actions { get; }

        void AddAction(params IWfAction<T, object[]>[] actions);
        IWfAction<T, object[]> GetAction(string name);
    }
}
