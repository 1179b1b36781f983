/*
 * Contract for registering plain delegates, with or without one input, as named test actions.
 */
using System;

namespace Torlador.Melbetro.Test.Core
{
    public interface IActionTestingService : IUnitTestingService
    {
        ITestFunc<Tin, TResult> CreateAsyncAction<Tin, TResult>(string name, Func<Tin, TResult> func);
        ITestFunc<TResult> CreateAsyncAction<TResult>(string name, Func<TResult> func);
    }
}
