/*
 * Singleton service that turns a URL into a named test action: each case's ApiActionArgument picks
 * GET or POST, and the request goes through the inherited HTTP helpers to the URL fixed at
 * creation.
 */
using System;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Test.Core;

namespace Torlador.Melbetro.Test.Services
{
    using Exception = System.Exception;
    public class ApiTestingService : BaseUnitTestingService, IApiTestingService
    {
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public ITestFunc<Models.ApiActionArgument, HttpRequestResult> CreateAction(string name, string url)
        {
            var tAction = this.AddAction(name, (Models.ApiActionArgument arg) =>
            {
                var method = arg.Method.ToUpper();
                if (method == "GET")
                {
                    // Result blocks until the request completes; a failed request surfaces as an
                    // AggregateException, which the running action records like the exception
                    // thrown for other methods.
                    return this.HttpGetAsync(url, arg.Timeout, arg.Encoding, arg.Headers).Result;
                }
                else if (method == "POST")
                {
                    return this.HttpPostAsync(url, arg.Data, arg.Timeout, arg.ContentType, arg.Encoding, arg.Headers).Result;
                }
                else throw new Exception( $"Http Method {arg.Method} is not support.");
            });
            return tAction;
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
