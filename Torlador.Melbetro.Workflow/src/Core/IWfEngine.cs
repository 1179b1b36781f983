/*
 * Contract for an engine that drives one entity of type T through the states of a template. It is
 * loaded with the entity data and registers events either as instances or by argument type. It
 * raises events by code or with typed arguments, looks up events by code, and sets or recomputes
 * the current state, including whether a state is the start or the end.
 */
using System;
using Torlador.Melbetro.Workflow.State;
using Torlador.Melbetro.Workflow.Action;

namespace Torlador.Melbetro.Workflow.Core
{
    public interface IWfEngine<T>
    {
        bool IsAction { get; set; }
        IWfTemplate<T> Template { get; }
        T Entity { get; }

        void AddEvent(params IWfEvent[] events);
        void AddEvent<T1>() where T1 : IWfEventArgs;
        bool ContainsEvent(String code);
        IWfEvent GetEvent(String code);
        void InvokeEvent<T1>(T1 args) where T1 : IWfEventArgs;
        void InvokeEvent(String eventCode, params object[] args);
        void InvokeEventHandler(string eventCode, EventActionHandler<T> handler);

        IWfState State { get; }
        bool IsEndState(IWfState state);
        bool IsStartState(IWfState state);
        void SetState(IWfState state);

        void Load(T data);

        void UpdateState();
    }
}
