/*
 * Carries a model value through an action's before and after events, with a flag that handlers may
 * clear to cancel.
 */
using System;

namespace Torlador.Melbetro.Workflow.Action
{
    public class EventActionArgs<T>
    {
        public bool Success { get; set; }
        public T Data { get; set; }
        public EventActionArgs(T data)
        {
            this.Success = true;
            this.Data = data;
        }
    }
}
