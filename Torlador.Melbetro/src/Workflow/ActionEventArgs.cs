/*
 * Event data for a workflow action: the entity involved plus an ActionInvokeArgument, which is a
 * string-keyed dictionary that can be built from key/value pairs.
 */
using System.Collections.Generic;
using System.Linq;

using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Workflow
{
    public class ActionEventArgs: System.EventArgs
    {
        public IWfEntity Entity { get; set; }
        public ActionInvokeArgument Argument { get; set; }
        public ActionEventArgs(IWfEntity entity,ActionInvokeArgument argument)
        {
            this.Entity = entity;
            this.Argument = argument;
        }
        public ActionEventArgs(IWfEntity entity,params KeyValuePair<string, object>[] args) : this(entity, new ActionInvokeArgument(args))
        {

        }
    }

    public class ActionInvokeArgument : Dictionary<string, object>
    {
        public object[] Data
        {
            get
            {
                // Returns the values in the dictionary's enumeration order, without their keys.
                return this.Values.ToArray();
            }
        }
        public ActionInvokeArgument(params KeyValuePair<string, object>[] args)
        {
            foreach (var item in args)
            {
                // Pairs are added one by one with Add, so a duplicate key throws ArgumentException
                // and a null key throws ArgumentNullException.
                this.Add(item.Key, item.Value);
            }
        }
    }

}
