/*
 * Dispatches an API call by name to a public method of the concrete service class using
 * reflection. Route looks the method up on the runtime type, requires it to be public and marked
 * with ApiServiceAttribute, then loads request parameters for that method. It then passes the
 * method, attribute, session id, app id and app token to Context.Route. Context.HandleException
 * runs before, between and after these steps, and HasResponsed decides whether dispatch goes on.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Xml.Serialization;
using Torlador.Melbetro;
using Torlador.Melbetro.Web;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Log;
using Torlador.Melbetro.Exception;
using System.Web.Services;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Web.Service;
using System.Web.Script.Services;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Net;
using Torlador.Melbetro.Web.Utility;

namespace Torlador.Melbetro.Web
{
    public class BaseWebServiceV2: BaseWebService
    {
        /// <summary>
        /// Hides the base indexer so that values are read from the current request through
        /// GetPrama.
        /// </summary>
        public new PramaValue this[string name]
        {
            get
            {
                return Context.Request.GetPrama(name);
            }
        }

        public BaseWebServiceV2()
        {

        }

        public void Initial()
        {
            Context.LoadRequestPramas((MethodInfo)this.GetReferenceMethod(2));
        }

        public void Route(string apiName, string sessionId, string key = null, bool inThread = false)
        {
            Context.HandleException(apiName, "", true);
            if (this.HasResponsed)
                return;

            // The lookup runs on the runtime type, so API names resolve to methods of the derived
            // service; an overloaded name makes GetMethod throw AmbiguousMatchException.
            MethodInfo methodInfo = this.GetType().GetMethod(apiName);

            if (methodInfo == null)
            {
                Context.ResponseMsg(apiName, "API(" + apiName + ")不存在，或不为公共方法。 ", null, null, true);
                return;
            }
            else if (methodInfo != null)
            {
                if (!methodInfo.IsPublic)
                {
                    Context.ResponseMsg(apiName, "API(" + apiName + ")不存在，或不为公共方法。 ", null, null, true);
                    return;
                }
            }


            // A public method without ApiServiceAttribute gets the same not-found response as a
            // missing method.
            ApiServiceAttribute apiService = methodInfo.GetCustomAttribute<ApiServiceAttribute>();
            if (apiService == null)
            {
                Context.ResponseMsg("", "API(" + apiName + ")不存在，或不为公共方法。 ", null, null, true);
                return;
            }

            Context.LoadRequestPramas(methodInfo);

            Context.HandleException(apiName, sessionId, true);
            // Dispatch happens only if nothing has responded after parameter loading and the
            // second exception check.
            if (!this.HasResponsed)
            {
                this.Context.Route(methodInfo, apiService, sessionId, this.GetAppId("appId"), this.GetAppToken("appToken"), "", this);
                Context.HandleException(apiName, sessionId, true);
                return;
            }
        }
    }
}
