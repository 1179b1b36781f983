/*
 * Defines a delegate with no parameters and no result.
 */
namespace Torlador.Melbetro.Workflow
{
    public delegate void WfHandler();
}
