/*
 * Declares a transition from a source state to a target state, carrying the code of its action.
 */
using Torlador.Melbetro.Workflow.Action;
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Path
{
    public interface IWfPath
    {
        string Name { get; set; }
        string Code { get; set; }
        IWfState Source { get; }
        IWfState Target { get; }
        string ActionCode { get; }
    }
}
