/*
 * Contract for test actions that run against a registered service, handing the delegate the
 * service and, in one form, the case input.
 */
using Torlador.Melbetro.Core;

using System;

namespace Torlador.Melbetro.Test.Core
{
    public interface IServiceTestingService : IUnitTestingService
    {
        ITestFunc<TResult> CreateAsyncActionNoInput<TService, TResult>(string actionName, Func<TService, TResult> func) where TService : IService;

        ITestFunc<Tin, TResult> CreateAsyncAction<TService, Tin, TResult>(string actionName, Func<TService, Tin, TResult> func) where TService : IService;
    }
}
