/*
 * Defines an event-style delegate that takes a sender and EventActionArgs<T> and returns nothing.
 */
namespace Torlador.Melbetro.Workflow.Action
{   

    public delegate void EventActionHandler<T>(object sender, EventActionArgs<T> e);
}
