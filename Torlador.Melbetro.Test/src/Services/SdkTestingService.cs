/*
 * Singleton testing service that registers one-input delegates as named test actions in the
 * inherited registry, reporting no monitor info.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Test.Core;
using System;

namespace Torlador.Melbetro.Test.Services
{
    public class SdkTestingService : Core.BaseUnitTestingService, ISdkTestingService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
        public ITestFunc<Tin, TResult> CreateAsyncAction<Tin, TResult>(string name, Func<Tin, TResult> func)
        {
            // Type inference picks the two-argument AddAction, giving a TestFunc<Tin, TResult>.
            return this.AddAction(name, func);
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
