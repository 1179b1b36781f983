/*
 * Declares states, their conditions and the interpreter that holds them. A state has a code, an
 * optional parent code, a value and conditions, and it takes enter, execute and exit calls with
 * event args. The interpreter stores states and paths by code, marks one start state and several
 * end states, and computes a state from data.
 */
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Path;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow.State
{
    public interface IWfState
    {
        string ParentCode { get; }
        string Code { get; }
        string Name { get; }
        object Value { get; }
        IWfStateCondition[] Conditions { get; }
        void Enter(EventActionArgs<object> e);
        void Execute(EventActionArgs<object> e);
        void Exit(EventActionArgs<object> e);
        bool Validate(object data,bool isStart);
    }

    public interface IWfStateCondition : IObjectCondition
    {
        bool Validate(object data);
    }

    public interface IWfStateInterpreter 
    {             
        IWfState StartState { get; }
        IWfState[] EndStates { get; }
        IWfPath[] Paths { get; }
        IWfState[] States { get; }
        void AddState(params IWfState[] state);
        bool ContainsState(string code);
        IWfState GetState(string code);
        IWfState ComputeState(object data);       
        void AddPath(params IWfPath[] paths);
        IWfPath GetPath(string code);
        bool ContainsPath(string code);
    }    

    /// <summary>
    /// Retypes Value to a struct such as an enum member, hiding the object Value of IWfState.
    /// </summary>
    public interface IWfState<T>:IWfState where T:struct
    {
        new T Value { get; }
       
    }
}
