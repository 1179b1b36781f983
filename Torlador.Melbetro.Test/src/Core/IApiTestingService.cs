/*
 * Contract for turning a URL into a named test action whose case inputs are request arguments.
 */
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Test.Models;

namespace Torlador.Melbetro.Test.Core
{
    public interface IApiTestingService :IUnitTestingService
    {
        ITestFunc<ApiActionArgument, HttpRequestResult> CreateAction(string name, string url);
    }
}
