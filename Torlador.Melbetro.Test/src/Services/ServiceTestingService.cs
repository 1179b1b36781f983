/*
 * Singleton service for test actions that exercise another registered service: each action
 * resolves the service when it runs and passes it, with the case input where there is one, to the
 * caller's delegate.
 */
using System;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Test.Core;

namespace Torlador.Melbetro.Test.Services
{
    using Exception = System.Exception;
    public class ServiceTestingService : BaseUnitTestingService, IServiceTestingService
    {
        public override Melbetro.Core.ServiceLifeScope LifeScope => Melbetro.Core.ServiceLifeScope.Singleton;
        public ITestFunc<TResult> CreateAsyncActionNoInput<TService, TResult>(string actionName, Func<TService, TResult> func) where TService : IService
        {
            // The lookup sits inside the wrapper, so the service is fetched each time the action
            // runs and only has to be present by then.
            var innerFunc = new Func<TResult>(() =>
            {
                var s = this.GetService<TService>();
                // A missing service throws here; the action's run records that exception as
                // ActualOut, failing the case unless it expects an exception.
                if (s is null) throw new Exception("ServiceTestingService not exists");
                return func(s);
            });
            var tfunc = this.AddAction<TResult>(actionName, innerFunc);

            return tfunc;
        }

        public ITestFunc<Tin, TResult> CreateAsyncAction<TService, Tin, TResult>(string actionName, Func<TService, Tin, TResult> func) where TService : IService
        {
            var innerFunc = new Func<Tin, TResult>(inData =>
            {
                var s = this.GetService<TService>();
                if (s is null) throw new Exception("ServiceTestingService not exists");
                return func(s, inData);
            });
            var tfunc = this.AddAction<Tin, TResult>(actionName, innerFunc);

            return tfunc;
        }
        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
