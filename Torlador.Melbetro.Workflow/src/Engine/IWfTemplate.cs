/*
 * Declares a workflow template: model type, code and name, the state machine holding its states
 * and paths, and an action list searchable by name.
 */
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.State;
using System;

namespace Torlador.Melbetro.Workflow.Engine
{
    public interface IWfTemplate<T>
    {
        Type ModelType { set; get; }
        string Code { set; get; }
        string Name { set; get; }
        IWfStateInterpreter StateMachine { get; }
        IWfAction<T, object[]>[] Actions { get; }
        void AddAction(params IWfAction<T, object[]>[] actions);
        IWfAction<T, object[]> GetAction(string name);
    }
}
