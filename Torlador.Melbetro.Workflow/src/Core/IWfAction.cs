/*
 * Defines a workflow action as a named handler with before and after events. An action is loaded
 * with a target object, then executed with or without arguments, and the execution returns a bool.
 * The generic forms hide the untyped Load with a typed target, and the two-parameter form also
 * types the handler and its arguments.
 */
using System;
using Torlador.Melbetro.Workflow.Action;

namespace Torlador.Melbetro.Workflow.Core
{
    public interface IWfAction
    {
        event EventActionHandler<object> BeforeActions;
        event EventActionHandler<object> AfterActions;
        bool IsStatic { get; }
        String Name { get; }
        Type ArgsType { get; }

        ActionHandler<object[]> Handler { get; set; }
        object Data { get; }

        void Load(object obj);
        bool Execute();
        bool Execute(params object[] args);
    }

    public interface IWfAction<T>:IWfAction
    {
        new void Load(T obj);
    }

    public interface IWfAction<T,T1> : IWfAction
    {
        new void Load(T obj);
        new ActionHandler<T1> Handler { get; set; }
        bool Execute(T1 args);
    }
}
