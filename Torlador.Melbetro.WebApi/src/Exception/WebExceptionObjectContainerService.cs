/*
 * Keeps one dictionary of exception objects per HTTP request, and falls back to one process-wide
 * dictionary when there is no current connection. The HTTP context is fetched through the
 * application's service provider on each access. The per-request dictionary lives in
 * HttpContext.Items under a key built from the request's trace identifier, so repeated calls
 * within one request share it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.WebApi.Core;

namespace Torlador.Melbetro.WebApi.Exception
{
    internal class WebExceptionObjectContainerService : BaseService, Torlador.Melbetro.Exception.IExceptionObjectContainerService
    {
        private IHttpContextAccessor _httpContextAccessor { get => WebApplication.Instance?.ApplicationBuilder?.ApplicationServices?.GetRequiredService<IHttpContextAccessor>(); }
        private HttpContext HttpContext { get { return _httpContextAccessor?.HttpContext; } }


        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        /// <summary>
        /// The field is static, so every instance shares this dictionary, and every call made
        /// without a request connection goes to it.
        /// </summary>
        private static ConcurrentDictionary<string, ExceptionObject> __global_container = new ConcurrentDictionary<string, ExceptionObject>();


        public WebExceptionObjectContainerService() : base(false) { }


        public ConcurrentDictionary<string, ExceptionObject> GetContainer()
        {

            // If the application, the accessor, the context or its connection is missing, the
            // shared static dictionary is returned.
            if (HttpContext?.Connection == null) { return __global_container; }

            // Example: TraceIdentifier "0HM1:00000001" gives the item key
            // "ex_container_0HM1:00000001".
            string httpcontext_itemkey = $"ex_container_{HttpContext.TraceIdentifier}";
            ConcurrentDictionary<string, ExceptionObject> container = null;
            try
            {
                if (HttpContext.Items.ContainsKey(httpcontext_itemkey))
                {
                    object obj = null;
                    if (HttpContext.Items.TryGetValue(httpcontext_itemkey, out obj))
                    {
                        container = (ConcurrentDictionary<string, ExceptionObject>)obj;
                    }
                }
                // When the item is absent, a new dictionary is created and stored. TryAdd leaves
                // any entry already under that key in place.
                if (container == null)
                {
                    container = new ConcurrentDictionary<string, ExceptionObject>();
                    HttpContext.Items.TryAdd(httpcontext_itemkey, container);
                }
            }
            catch(System.Exception exp){
                // After an exception the error is logged, and the method returns whatever
                // container held at that point, which can be null.
                this.LogError(MetaCodes.GetWebExceptionObjectContainerError,exp.ToString());
            }

            return container;
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new System.NotImplementedException();
        }
    }
}
