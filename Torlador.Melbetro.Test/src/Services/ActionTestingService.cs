/*
 * Singleton service that registers caller delegates as named test actions in the inherited
 * registry; it reports no monitor info.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Test.Core;
using System;

namespace Torlador.Melbetro.Test.Services
{
    public class ActionTestingService : Core.BaseUnitTestingService, IActionTestingService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public ITestFunc<Tin, TResult> CreateAsyncAction<Tin, TResult>(string name, Func<Tin, TResult> func)
        {
            // The delegate is stored as given; it runs on the thread pool only when the action is
            // executed with ExecuteAllAsync.
            return this.AddAction<Tin, TResult>(name, func);
        }

        public ITestFunc<TResult> CreateAsyncAction<TResult>(string name, Func<TResult> func)
        {
            return this.AddAction<TResult>(name, func);
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
