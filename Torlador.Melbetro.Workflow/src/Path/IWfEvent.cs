/*
 * Declares a workflow event, identified by code and tied to a path code and an action. Also
 * declares the event arguments, which carry an event code and an object array of data.
 */
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.Engine;
using Torlador.Melbetro.Workflow.State;
using System;

namespace Torlador.Melbetro.Workflow.Path
{
    public interface IWfEvent
    {
        string PathCode { get; }
        string Name { get; }
        string Code { get; }
        IWfAction Action { set; get; }
      
    }

    public interface IWfEventArgs
    {       
        string Name { get; }       
        string EventCode { get; }
        object[] GetEventData();   
    }
}
