/*
 * Declares an engine that runs one entity through a template. The template supplies the actions
 * and the state machine. Events are registered as objects or by event-args type and invoked by
 * code or by args. The current state can be set, tested as start or end, or recomputed with
 * UpdateState.
 */
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Path;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Engine
{
    public interface IWfEngine<T>
    {
        bool IsAction { get; set; }
        IWfTemplate<T> Template { get; }
        T Entity { get; }
        void AddEvent(params IWfEvent[] events);
        void AddEvent<T2>() where T2: IWfEventArgs;
        bool ContainsEvent(string code);
        IWfEvent GetEvent(string code);
        void InvokeEvent<T2>(T2 args) where T2 : IWfEventArgs;
        void InvokeEvent(string eventCode, params object[] args);
        void InvokeEventHandler(string eventCode, EventActionHandler<T> handler);
        IWfState State { get; }
        bool IsEndState(IWfState state);
        bool IsStartState(IWfState state);
        void SetState(IWfState state);
        void Load(T data);
        void UpdateState();
      
    }
}
