/*
 * A named, coded transition from a source state to a target state that refers to its action by
 * code.
 */
using Torlador.Melbetro.Workflow.State;

namespace Torlador.Melbetro.Workflow.Core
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
