/*
 * Contract for registering a one-input delegate as a named test action.
 */
using System;

namespace Torlador.Melbetro.Test.Core
{
    public interface ISdkTestingService :IUnitTestingService
    {
        ITestFunc<Tin, TResult> CreateAsyncAction<Tin, TResult>(string name, Func<Tin, TResult> func);
    }
}
