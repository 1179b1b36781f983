/*
 * Declares the workflow action contract: a named action that is loaded with data and then
 * executed, with before and after events raised around it. The generic forms narrow Load to a
 * typed object. The two-parameter form also retypes the handler and the Execute argument.
 */
using System;

namespace Torlador.Melbetro.Workflow.Action
{   
    public interface IWfAction
    {
        event EventActionHandler<object> BeforeActions;
        event EventActionHandler<object> AfterActions;
        bool IsStatic { get; }
        string Name { get; }
        ActionHandler<object[]> Handler { set; get; }
        Type ArgsType { get; }

        object Data{ get; }
        void Load(object obj);
        bool Execute();
        bool Execute(params object[] args);
    }
    
    public interface IWfAction<T> : IWfAction
    {       
        void Load(T obj);        
    }

    public interface IWfAction<T,T1> : IWfAction 
    {
        void Load(T obj);
        /// <summary>
        /// Hides the object[] Handler of IWfAction with one typed on T1.
        /// </summary>
        new ActionHandler<T1> Handler { set; get; }
        bool Execute(T1 args);
    }    
}
