/*
 * Describes an event tied to a path code and an action, plus the arguments object that names its
 * event code and supplies its data.
 */
using System;

namespace Torlador.Melbetro.Workflow.Core
{
    public interface IWfEvent
    {
        String PathCode { get; }
        string Name { get; }
        string Code { get; }
        IWfAction Action { get; set; }
    }

    public interface IWfEventArgs
    {
        string Name { get; }
        string EventCode { get; }
        object[] GetEventData();
    }
}
