/*
 * Keeps each testing service's named test actions: AddAction wraps a delegate in a TestFunc and
 * stores it under the lower-cased name, and GetAction looks it up the same way, so names match
 * regardless of case.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Test.Models;

using System;
using System.Collections.Concurrent;

namespace Torlador.Melbetro.Test.Core
{
    public abstract class BaseUnitTestingService : BaseService, IUnitTestingService
    {
        private ConcurrentDictionary<string,ITestAction> dictionaryAction= new ConcurrentDictionary<string, ITestAction>();

        protected BaseUnitTestingService() : base(false)
        {

        }

        protected ITestFunc<TResult> AddAction<TResult>(string name, Func<TResult> func)
        {
            var action = new TestFunc<TResult>(func);
            // TryAdd keeps the first action stored for a name; a later one is still returned to
            // its caller, but GetAction never finds it.
            this.dictionaryAction.TryAdd(name.ToLower(), action);
            return action;
        }

        protected ITestFunc<Tin, TResult> AddAction<Tin, TResult>(string name, Func<Tin, TResult> func)
        {
            var action = new TestFunc<Tin,TResult>(func);
            this.dictionaryAction.TryAdd(name.ToLower(), action);
            return action;
        }

        public ITestAction GetAction(string name)
        {
            ITestAction tAction = null;
            this.dictionaryAction.TryGetValue(name.ToLower(), out tAction);
            return tAction;
        }
    }
}
