/*
 * Defines a delegate that runs on one typed argument and returns a bool.
 */
namespace Torlador.Melbetro.Workflow.Action
{   

    public delegate bool ActionHandler<T>(T args);
}
