/*
 * Serves HTTP API calls by running each request through checks and then calling a public method on
 * the concrete handler subclass, chosen by the "action" parameter. ProcessRequest first confirms
 * the application is ready and not busy, and creates a per-request service session. It then runs
 * IP and cross-domain validation, request initialisation, method lookup, permission and pre-route
 * hooks, parameter loading and finally Route. After each step that can fail it calls
 * HandleException and checks HasResponsed, stopping once a response exists. The route returns this
 * one instance for every request, so per-request state lives in thread-static fields, and the
 * EndRequest and Error handlers destroy the session.
 */
using Torlador.Melbetro;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Net;
using Torlador.Melbetro.Renditions;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Routing;

namespace Torlador.Melbetro.Web.Controllers
{
    /// <summary>
    /// 提供API基础服务类
    /// </summary>
    public abstract class BaseHttpHandler : BaseService, IHttpHandler, IRouteHandler
    {
        /// <summary>
        /// Runs once before the first use of any handler type and registers an
        /// ExceptionHandleService only when the container has none, so an existing registration is
        /// kept.
        /// </summary>
        static BaseHttpHandler()
        {
            IExceptionHandleService ehs = ServicesContainer.GetService<IExceptionHandleService>();
            if (ehs == null)
            {
                ServicesContainer.AddService(new ExceptionHandleService(false));
            }
        }

        /// <summary>
        /// 默认的API名称
        /// </summary>
        public string DefaultAction { get; set; } = "index";

        /// <summary>
        /// 获取或设置路由路径
        /// </summary>
        public string RoutePath { get; set; }

        /// <summary>
        /// Passes false to the base service and sets the default action to "index" and the route
        /// template to "/{action}".
        /// </summary>
        public BaseHttpHandler():base(false)
        {
            DefaultAction = "index";
            RoutePath = "/{action}";
        }

        /// <summary>
        /// Reads a request parameter by name from the current thread's HttpContext, so it is only
        /// valid while a request is being processed.
        /// </summary>
        public PramaValue this[string name]
        {
            get{ return this.Context.Request.GetPrama(name); }
        }

        /// <summary>
        /// The handler is a reusable singleton shared across requests, so these fields are
        /// thread-static: each request thread sees its own session id and context, and a thread
        /// that has not set them reads null.
        /// </summary>
        [ThreadStatic]
        private static string currentSessionId;

        [ThreadStatic]
        private static HttpContext currentContext;

        public string SessionId { get { return currentSessionId; } private set { currentSessionId = value; } }

        public HttpContext Context { get { return currentContext; } set { currentContext = value; } }

        /// <summary>
        /// The responded flag is stored on the HttpContext itself, and ProcessRequest checks it
        /// after each stage to stop the pipeline.
        /// </summary>
        public bool HasResponsed
        {
            get
            {
                return this.Context.HasResponsed();
            }
            set
            {
                this.Context.SetResponsed(value);
            }
        }

        public virtual bool IsReusable => true;

        public override ServiceProxcy LifeScope => ServiceProxcy.Sington;

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public virtual void ProcessRequest(HttpContext context)
        {
            Context = context;
            HttpApplication app = Context.ApplicationInstance;
            // The same instance serves many requests on the same HttpApplication, so the handler
            // is removed before it is added; delegates to the same instance method compare equal,
            // and this keeps one subscription instead of adding another per request.
            app.EndRequest -= new EventHandler(this.Application_RequestCompleted);
            app.EndRequest += new EventHandler(this.Application_RequestCompleted);

            app.Error -= new EventHandler(this.Application_Error);
            app.Error += new EventHandler(this.Application_Error);

            // Requests that arrive before start-up finishes, or while a blocking API is running,
            // get an ErrorResult with code -1 and no action is looked up.
            WebApplication wa = WebApplication.Instance;
            if (!wa.IsReady)
            {
                context.ResponseData("", new ErrorResult(-1, "系统正在启动，请稍后...", new { }), true);
                return;
            }

            if (wa.IsBusying)
            {
                //服务器正忙 -1
                context.ResponseData("", new ErrorResult(-1, WebApplication.Instance.BusyingMsg, new { }), true);
                return;
            }

            MethodInfo actionMethodInfo = null;
            string actionName = "";
            ApiServiceAttribute saa = null;


            // Each request gets a fresh GUID as its service session id; the container session
            // opened under it is destroyed again in the EndRequest or Error handler.
            Guid sid = System.Guid.NewGuid();
            this.SessionId = sid.ToString();
            ISession sessionInfo = GetSession();
            if (sessionInfo != null)
            {
                // When the caller's access token maps to a session whose stored client IP differs
                // from the current request IP, a W2011 error is submitted with both addresses, and
                // processing still continues.
                if (sessionInfo.ClientIP != this.CurrentRequestIp)
                {
                    ExtendMethods.SubmitError(ErrorCodes.W2011, OperationType.ReadWrite, LogSourceType.Base, sessionInfo.ClientIP, CurrentRequestIp);
                }
            }
            ServicesContainer.NewSession(this.SessionId);


            // The ServiceBindIP attributes on the concrete handler type are collected into an
            // interface array for IP validation; a type without them passes an empty array.
            ServiceBindIPAttribute[] sbas = this.GetType().GetCustomAttributes<ServiceBindIPAttribute>(false);
            List<IServiceBindIP> bindIp = new List<IServiceBindIP>();
            foreach (ServiceBindIPAttribute sba in sbas)
            {
                bindIp.Add(sba);
            }
            Context.ValidateIPAuth(this.GetAppId(), this.GetAppToken(), bindIp.ToArray());
            // The action name is still empty here because validation runs before the action is
            // resolved.
            this.Context.HandleException(actionName, SessionId);
            if (this.HasResponsed)
            {
                return;
            }

            // Cross-domain rules come from the ServiceCrossDomain attributes on the concrete type,
            // in the same way as the IP rules above.
            ServiceCrossDomainAttribute[] scas = this.GetType().GetCustomAttributes<ServiceCrossDomainAttribute>(false);
            List<IServiceCrossDomain> crossDomain = new List<IServiceCrossDomain>();
            foreach (ServiceCrossDomainAttribute sca in scas)
            {
                crossDomain.Add(sca);
            }
            Context.ValidateDomainAuth(this.GetAppId(), this.GetAppToken(), crossDomain.ToArray());
            this.Context.HandleException(actionName, SessionId);
            if (this.HasResponsed)
            {
                return;
            }

            // A null PathInfo ends processing without writing any response.
            if (context.Request.PathInfo == null)
            {
                return;
            }

            // Initialisation failures are submitted as W9005 and not rethrown; the finally block's
            // HandleException and the HasResponsed check decide whether to stop.
            try
            {
                context.Initial();
            }
            catch (System.Exception e)
            {
                ExtendMethods.SubmitError(ErrorCodes.W9005, e.ToString());
            }
            finally
            {
                this.Context.HandleException(actionName, SessionId);
            }
            if (this.HasResponsed)
            {
                return;
            }

            //Action api 名称，如果配置了路由，则以路由为准
            actionName = DefaultAction;
            // A request without an "action" parameter runs DefaultAction, so a bare call invokes
            // "index" unless a subclass changes it.
            if (Context.Request.ExistsPrama("action"))
            {
                actionName = this["action"].ToString();
            }
            if (string.IsNullOrEmpty(actionName))
            {

                context.ResponseMsg("", "未获取到API名称。 ");
                return;
            }

            try
            {
                // The lookup ignores case, so "getdes" resolves to GetDes. GetMethod throws
                // AmbiguousMatchException when several public instance methods share the name,
                // such as overloads or an inherited method redeclared with new; that error is
                // submitted as W0003.
                actionMethodInfo = this.GetType().GetMethod(actionName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
            }
            catch ( System.Exception e)
            {
                ExtendMethods.SubmitError(ErrorCodes.W0003, OperationType.ReadWrite, actionName, e.Message);
            }
            
            if (actionMethodInfo == null)
            {
                try
                {
                    // The retry adds DeclaredOnly and searches only methods declared on the
                    // concrete type, which can resolve a name that was ambiguous across the
                    // hierarchy.
                    actionMethodInfo = this.GetType().GetMethod(actionName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public);
                }
                catch (System.Exception e)
                {
                    ExtendMethods.SubmitError(ErrorCodes.W0004, OperationType.Read, actionName, e.Message);
                }
            }   
            //不存在API，返回错误
            if (actionMethodInfo == null)
            {
                context.ResponseMsg("", "API(" + actionName + ")不存在，或不为公共方法。 ");
                return;
            }
            if (actionMethodInfo != null && !actionMethodInfo.IsPublic)
            {
                this.Context.ResponseMsg("", "API(" + actionName + ")不存在，或不为公共方法。 ");
                return;
            }


            //获取路由对应的API的参数
            saa = actionMethodInfo.GetCustomAttribute<ApiServiceAttribute>();
            if (saa == null)
            {
                this.Context.ResponseMsg("", "API(" + actionName + ")不存在，或不为公共方法。 ");
                return;
            }
            //如果API要求验证权限
            if ((saa.Level & ServiceAccessLevel.NeedPermssion) == ServiceAccessLevel.NeedPermssion)
            {
                IResponseResult result = CheckPermission(actionName,saa.Level);
                if (result != null)
                {
                    context.ResponseData(saa.Description, result, saa.ApiLogEnable);
                    return;
                }
            }

            // Parameters are bound against the resolved method's signature; a binding failure is
            // submitted as W9001 and then goes through HandleException like the other stages.
            try
            {
                //获取请求参数
                context.LoadRequestPramas(actionMethodInfo);
            }
            catch (System.Exception e)
            {
                ExtendMethods.SubmitError(ErrorCodes.W9001, e.ToString());
            }
            finally
            {
                this.Context.HandleException(actionName, SessionId);
            }
            if (this.HasResponsed)
            {
                return;
            }
            // A blocking API marks the whole application busy with its message, so concurrent
            // requests are turned away at the busy check until EndBusying runs in the finally
            // below or in the EndRequest or Error handlers.
            if (saa.IsBlock)
            {
                BeginBusying(saa.BlockMsg);
            }

            // Subclasses can veto the call here: a non-null result is sent back and Route is not
            // reached.
            IResponseResult beforeRouteResult = OnBeforeRoute(actionName, saa.Level);
            if (beforeRouteResult != null)
            {
                this.Context.ResponseData(saa.Description, beforeRouteResult, saa.ApiLogEnable);
                return;
            }

            {
                try
                {
                    // Route invokes the method with the session id, app id, app token and access
                    // token. Exceptions are submitted as W9002, and the busy flag is cleared
                    // before exception handling runs.
                    this.Context.Route(actionMethodInfo, saa, SessionId, GetAppId(), GetAppToken(), GetAccessToken());
                }
                catch (System.Exception e)
                {
                    ExtendMethods.SubmitError(ErrorCodes.W9002, e.ToString());
                }
                finally
                {
                    if (saa.IsBlock)
                    {
                        EndBusying();
                    }
                    this.Context.HandleException(actionName, SessionId);
                }
                if (this.HasResponsed)
                {
                    return;
                }
            }
        }

        private void Application_BeginRequest(object sender, EventArgs e)
        {
            ILogService logger = ServicesContainer.GetService<ILogService>();
            if (logger != null)
            {
                logger.BeginCapture();
                logger.Info("BeginRequest", "", 0, LogSourceType.System);
                logger.CommitCapture();
            }
        }

        private void Application_EndRequest(object sender, EventArgs e)
        {
            this.EndBusying();
        }

        /// <summary>
        /// Runs on EndRequest for every request, ending any busy state and destroying the
        /// per-request service session created in ProcessRequest.
        /// </summary>
        private void Application_RequestCompleted(object sender, EventArgs e)
        {
            ILogService logger = ServicesContainer.GetService<ILogService>();
            this.EndBusying();
            ServicesContainer.DestroySession();
        }

        /// <summary>
        /// Performs the same cleanup as the completed-request handler when the application raises
        /// an error, so a failed blocking call still releases the busy flag.
        /// </summary>
        private void Application_Error(object sender, EventArgs e)
        {
            ILogService logger = ServicesContainer.GetService<ILogService>();
            this.EndBusying();
            ServicesContainer.DestroySession();
        }

        protected void BeginBusying(string msg)
        {
            WebApplication.Instance.SetBusying(msg, true);
        }

        protected void EndBusying()
        {
            WebApplication.Instance.EndBusying(true);
        }

        /// <summary>
        /// Redirects through ASP.NET routing using the current thread's response.
        /// </summary>
        public virtual void RedirectToRoute(string name, object routeValues)
        {
            Context.Response.RedirectToRoute(name, routeValues);
        }

        /// <summary>
        /// The route hands back this instance itself and does not create a new one, so the
        /// handler instance is shared between the requests it serves; its request context is kept per thread.
        /// </summary>
        public System.Web.IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return this;
        }

        /// <summary>
        /// 数据库会话（插件的控制器可改为插件自己的会话）
        /// </summary>
        public virtual IDBSession DbSession => GetService<IDBSession>();

        /// <summary>
        /// 获取服务。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="user"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public T GetService<T>(string user = "", T defaultValue = default(T)) where T : IService
        {
            return ServicesContainer.GetService<T>(defaultValue, SessionId, user);
        }

        /// <summary>
        /// Each overload creates a new client per call and returns the response body as a string.
        /// This one takes URL, method, content type and body from a request-data object.
        /// </summary>
        protected string HttpRequest(HttpRequestData data)
        {
            Torlador.Melbetro.Net.HttpRequest req = new Torlador.Melbetro.Net.HttpRequest();
            return req.GoSearch(data.Url, data.Method, data.ContentType, data.Data);
        }

        /// <summary>
        /// Sends the JsonObject as the bytes of its ToArray result, by default as a POST with
        /// content type application/json.
        /// </summary>
        protected string HttpRequest(string url,JsonObject data, string method = "POST", string contentType="application/json")
        {
            Torlador.Melbetro.Net.HttpRequest req = new Torlador.Melbetro.Net.HttpRequest();
            return req.GoSearch(url, method, contentType, data.ToArray());
        }
        
        /// <summary>
        /// Sends a raw string body plus an optional authorization value, with the same POST and
        /// JSON defaults.
        /// </summary>
        protected string HttpRequest(string url, string data, string authorization = "", string method = "POST", string contentType = "application/json")
        {
            Torlador.Melbetro.Net.HttpRequest req = new Torlador.Melbetro.Net.HttpRequest();
            return req.GoSearch(url, method, contentType, data, authorization);
        }

        [ApiService("获取描述信息", false, ServiceAccessLevel.Public, true, false)]
        public virtual JsonObject[] GetDes()
        {
            IApiDescription[] apis = Context.GetApiList(this.GetType());
            List<JsonObject> apiObjs = new List<JsonObject>();
            foreach (IApiDescription api in apis)
            {
                JsonObject apiObj = new JsonObject();
                apiObj.Add("Type", api.TypeName);
                apiObj.Add("IsWebMethod", api.IsWebMethod);
                apiObj.Add("EnabledSession", api.EnableSession);
                apiObj.Add("CheckSession", api.CheckSession);
                apiObj.Add("Description", api.Description);
                apiObj.Add("Name", api.ServiceName);
                apiObj.Add("Url", api.Url);
                apiObj.Add("Level",api.Level.ToString());
                List<JsonObject> pramaObjs = new List<JsonObject>();
                foreach (IPramaRule rule in api.PramaRuleList)
                {
                    JsonObject ruleObj = new JsonObject();
                    ruleObj.Add("Name", rule.PramaName);
                    ruleObj.Add("NameCn", rule.PramaNameCN);
                    ruleObj.Add("NotEmpty", rule.NotEmpty);
                    ruleObj.Add("ValueType", rule.ValueType.ToString());
                    ruleObj.Add("TargetType", rule.TargetType.FullName);
                    ruleObj.Add("Max", rule.Max);
                    ruleObj.Add("Min", rule.Min);
                    ruleObj.Add("RegularExpress", rule.RegularExpress);
                    ruleObj.Add("TestValue", "");

                    pramaObjs.Add(ruleObj);
                }
                apiObj.Add("Pramas", pramaObjs);
                apiObjs.Add(apiObj);
            }
            return apiObjs.ToArray();
        }

        /// <summary>
        /// 获取AppId。。
        /// </summary>
        /// <returns></returns>

        protected virtual string GetAppId()
        {
            // Reads the app id from the request under the "appId" name; subclasses can override
            // this to use another source.
            return ((HttpContext)Context).GetAppId("appId");
        }
        /// <summary>
        /// 获取AppToken。
        /// </summary>
        /// <returns></returns>

        protected virtual string GetAppToken()
        {
            return ((HttpContext)Context).GetAppToken("appToken");
        }

        /// <summary>
        /// The default returns null, which ProcessRequest treats as allowed; an override returns a
        /// result to reject the call, and that result is sent as the response.
        /// </summary>
        protected virtual IResponseResult CheckPermission(string actionName,ServiceAccessLevel level)
        {
            return null;
        }
        protected virtual IResponseResult OnBeforeRoute(string actionName, ServiceAccessLevel level)
        {
            return null;
        }

        protected virtual string GetAccessToken()
        {
            // The access token is read from the request under the "___key" name and keys the
            // session container lookups below.
            return Context.GetAccessToken(false, "___key");
        }

        protected virtual bool CheckAccessToken(string accessToken = "")
        {
            // An explicit token takes precedence over the request's token; with neither, the check
            // returns false without consulting the container.
            string key = string.IsNullOrEmpty(accessToken) ? GetAccessToken(): accessToken;
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            return SessionContainer.ExistSession(key);
        }
        /// <summary>
        /// Returns null when the request carries no access token; otherwise the session container
        /// supplies the session for that token.
        /// </summary>
        protected ISession GetSession()
        {
            string key = GetAccessToken();
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            return SessionContainer.GetSession(key);
        }

        protected T GetSessionData<T>()
        {
            string key = GetAccessToken();
            if (string.IsNullOrEmpty(key))
            {
                return default(T);
            }
            // Stored data of another type gives default(T) rather than a cast exception, as does a
            // missing token.
            object data = SessionContainer.GetSessionData<object>(key);
            if (data is T)
            {
                return (T)data;
            }
            return default(T);
        }

        /// <summary>
        /// Without an access token it returns an empty string. Otherwise it passes the host name,
        /// the referrer (empty when absent), the user agent and the lifetime in minutes, 30 by
        /// default, to the container and returns its result.
        /// </summary>
        protected string ResetSession(int minutes = 30)
        {
            string key = GetAccessToken();
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }
            string referrer = Context.Request.UrlReferrer == null ? "" : Context.Request.UrlReferrer.AbsoluteUri;
            return SessionContainer.ResetSession(key, this.Context.Request.UserHostName, referrer, Context.Request.UserAgent, minutes);
        }

        /// <summary>
        /// With no access token it returns at once; otherwise it only calls ExistSession for the
        /// token and ignores the result.
        /// </summary>
        protected void RefreshSession(int minutes = 30)
        {
            string key = GetAccessToken();
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            SessionContainer.ExistSession(key);
        }

        /// <summary>
        /// Computed on each read from the current request, and compared with the session's stored
        /// IP in ProcessRequest.
        /// </summary>
        public string CurrentRequestIp
        {
            get
            {
                return this.GetClientIp();
            }
        }

        protected string GetClientIp()
        {
            return Context.Request.GetClientIP();
        }

        public string GetClientHostAddress()
        {
            return Context.Request.GetHostAddress();
        }

        public string GetClientHostName()
        {
            return Context.Request.GetHostName();
        }

        public string GetRequestBrowserId()
        {
            return Context.Request.GetBrowserId();
        }

        /// <summary>
        /// Returns an empty string instead of null when the request has no referrer.
        /// </summary>
        public string GetRequestReferrer()
        {
            if (Context.Request.UrlReferrer == null)
            {
                return "";
            }
            return Context.Request.UrlReferrer.ToString();
        }

        public string GetRequestUserAgent()
        {
            return Context.Request.UserAgent;
        }
    }
}
