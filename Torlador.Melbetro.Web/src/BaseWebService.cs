/*
 * Base class for ASP.NET script web services that runs each call through a fixed BeginBiz,
 * InvokeBiz, EndBiz sequence. BeginBiz reads the ApiService, ServiceBindIP and PramaRule
 * attributes of the calling web method, checks IP and app bindings, the session and the request
 * parameters. InvokeBiz runs the business delegate and turns its exceptions into submitted errors.
 * EndBiz builds a DataResult reply, optionally writes an API log entry and, in one variant,
 * encrypts the body. Three per-instance flags enforce the order and the once-only rule, and
 * HasResponsed lets any stage that has written an error reply make the later stages skip their
 * output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using System.Threading;
using System.Web.Script.Services;
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Net;


namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// Lets client script call the web methods; GetDes below uses ScriptMethod to return JSON over
    /// GET.
    /// </summary>
    [System.Web.Script.Services.ScriptService]
    public class BaseWebService : System.Web.Services.WebService
    {
        /// <summary>
        /// Business delegate that receives a logger; InvokeBiz runs it inside
        /// ILogService.InvokeInLog and passes back its return value.
        /// </summary>
        protected delegate object BizInLogHandler(ILogService logger);
        /// <summary>
        /// Business delegate without a logger; the InvokeBiz overloads call it directly.
        /// </summary>
        protected delegate object BizHandler();

        /// <summary>
        /// Shared "reply already written" flag, kept through the Context extension methods rather
        /// than a field of this instance. Every path that writes an error reply sets it, and
        /// BeginBiz, InvokeBiz, EndBiz and WriteResponse check it so that only one reply is
        /// written.
        /// </summary>
        public bool HasResponsed
        {
            get
            {
                return Context.HasResponsed();
            }
            set
            {
                Context.SetResponsed(value);
            }
        }

        /// <summary>
        /// Captured when the instance is constructed; WriteResponse logs it together with
        /// DateTime.Now as the start and end of the API call.
        /// </summary>
        private DateTime _beginTime = DateTime.Now;
        /// <summary>
        /// Description taken from the ApiService attribute in BeginBiz; written to the API log as
        /// the business flag.
        /// </summary>
        private string _bizFlag = string.Empty;

        /// <summary>
        /// Once-only markers for the three stages, set by BeginBiz, InvokeBiz and EndBiz and
        /// checked together by ValidateCodeStructure.
        /// </summary>
        private bool _beginBiz = false;
        private bool _handleBiz = false;
        private bool _endBiz = false;

        /// <summary>
        /// Copied from the ApiService attribute or from the explicit BeginBiz argument; when true,
        /// WriteResponse records the request and reply text through IUILogService.
        /// </summary>
        private bool _apiLogEnable = false;

        /// <summary>
        /// Shortcut that returns a named request parameter through the request's GetPrama
        /// extension.
        /// </summary>
        public PramaValue this[string name]
        {
            get
            {
                return Context.Request.GetPrama(name);
            }
        }

        /// <summary>
        /// Runs once per AppDomain before the first instance is created, and registers a default
        /// exception handling service only when none is registered yet, so a registration made
        /// earlier elsewhere is kept.
        /// </summary>
        static BaseWebService()
        {
            if (ServicesContainer.GetService<IExceptionHandleService>(null) == null)
                ServicesContainer.AddService(new ExceptionHandleService(false));
        }

        public BaseWebService()
        {

        }

        /// <summary>
        /// Only forwards to the base class; this class holds no resources of its own to release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The query string wins over the form: with ?appId=a in the URL and appId=b in the body,
        /// "a" is returned. An empty string is returned when the key is in neither collection.
        /// </summary>
        protected virtual string GetAppId(string name = "appId")
        {
            System.Web.HttpRequest request = Context.Request;

            if (request.QueryString.AllKeys.Contains(name))
                return request.QueryString[name];

            if (request.Form.AllKeys.Contains(name))
                return request.Form[name];

            return "";
        }

        /// <summary>
        /// Same lookup as GetAppId for the token: query string first, then form, then an empty
        /// string.
        /// </summary>
        protected virtual string GetAppToken(string name = "appToken")
        {
            System.Web.HttpRequest request = Context.Request;

            if (request.QueryString.AllKeys.Contains(name))
                return request.QueryString[name];

            if (request.Form.AllKeys.Contains(name))
                return request.Form[name];

            return "";
        }

        /// <summary>
        /// *从请求参数中获取AccessToken
        /// </summary>
        protected virtual string GetAccessToken(bool session = false)
        {
            // The form is checked first, so a posted ___key wins; the general request indexer then
            // also searches the query string, cookies and server variables.
            if (Context.Request.Form["___key"] != null)
                return Context.Request.Form["___key"].ToString();

            if (Context.Request["___key"] != null)
                return Context.Request["___key"];

            // The session id is used only when the caller asks for it; ValidateAccessToken,
            // GetSession, SignOut and EndBiz call this without the flag and so see only the ___key
            // parameter.
            if (session)
                return GetSessionId();

            return "";
        }

        /// <summary>
        /// *从HttpContext.Current.Session中获取SessionId
        /// </summary>
        public virtual string GetSessionId()
        {
            // Outside a request there is no context, and an empty id is returned.
            if (HttpContext.Current == null)
                return "";

            // With session state off, for example on a method marked EnableSession = false,
            // warning W1004 is submitted with the caller's class and method found three frames up,
            // and an empty string is returned. The warning reaches the client only when
            // HandleException runs later.
            if (HttpContext.Current.Session == null)
            {
                string className = "";
                string methodName = "";
                ObjectExtension.GetReference(this, out className, out methodName, 3);
                ExtendMethods.SubmitError(ErrorCodes.W1004, className, methodName);
            }
            else
            {
                return HttpContext.Current.Session.SessionID;
            }

            return "";
        }

        /// <summary>
        /// Tests only that a ___key value is present; whether a live session exists for it is
        /// checked by ValidateSession.
        /// </summary>
        protected bool ValidateAccessToken()
        {
            return !string.IsNullOrEmpty(this.GetAccessToken());
        }

        /// <summary>
        /// *得到Session对象，Session对象可能已经被服务器删除
        /// </summary>
        protected T GetSession<T>()
        {
            // Without a token, default(T) is returned and the session container is not asked at
            // all.
            string accessToken = this.GetAccessToken();

            if (string.IsNullOrEmpty(accessToken))
                return default(T);

            return SessionContainer.GetSessionData<T>(accessToken);            
        }

        /// <summary>
        /// *验证会话，如果会话已失效直接返回请求信息要求前台重新登陆
        /// </summary>
        protected bool ValidateSession()
        {
            //检查Token
            if (this.ValidateAccessToken() == false)
            {
                // The flag is set before the text is written so later stages skip their own
                // output. The reply is a JavaScript-style literal with unquoted keys and
                // single-quoted strings; the referrer is escaped with JavaScriptStringEncode, and
                // an absent referrer gives an empty returnUrl.
                this.HasResponsed = true;
                Context.Response.Write("{success:false,msg:'非法请求（Token信息丢失），请重新登录。',data:{returnUrl:'" + HttpUtility.JavaScriptStringEncode(Context.Request.UrlReferrer?.ToString()) + "',errorCode:'0000'}}");

                return false;
            }

            //检查会话有效性
            if (!SessionContainer.ExistSession(this.GetAccessToken()))
            {
                // Reached when a token is present but the session container has no session for it,
                // for example after it expired or was removed by SignOut.
                this.HasResponsed = true;
                Context.Response.Write("{success:false,msg:'会话已失效，请重新登陆系统。',data:{returnUrl:'" + HttpUtility.JavaScriptStringEncode(Context.Request.UrlReferrer?.ToString()) + "',errorCode:'0000'}}");

                return false;
            }

            return true;
        }

        /// <summary>
        /// *重置当前会话
        /// </summary>
        protected string ResetSession()
        {
            // Re-issues the session for the current token using the client host name, the
            // referrer's absolute URI and the user agent, with the same 30 that SignIn passes; the
            // container's return value is passed back unchanged.
            return SessionContainer.ResetSession(this.GetAccessToken(),
                                            Context.Request.UserHostName, Context.Request.UrlReferrer?.AbsoluteUri,
                                            Context.Request.UserAgent, 30);
        }

        /// <summary>
        /// **生成会话
        /// </summary>
        /// <param name="userName">身份名称</param>
        /// <returns>返回UserID</returns>
        protected string SignIn(string userName, object data, string clientIp, string host, string referer, string userAgent)
        {
            // Unlike ResetSession, the client details are passed in by the caller instead of being
            // read from the current request.
            return SessionContainer.AddSession(userName, data, clientIp, host, referer, userAgent, 30);
        }

        /// <summary>
        /// **退出登陆
        /// </summary>
        protected void SignOut()
        {
            // Without a token a failure reply is written; otherwise the session is removed and
            // nothing is written, so the caller still has to produce the reply itself, for example
            // through EndBiz.
            if (!this.ValidateAccessToken())
            {
                HasResponsed = true;
                Context.Response.Write("{success:false,msg:'非法请求，Token信息丢失。',data:{returnUrl:'" + HttpUtility.JavaScriptStringEncode(Context.Request.UrlReferrer?.ToString()) + "',errorCode:'0000'}}");
                return;
            }

            SessionContainer.RemoveSession(this.GetAccessToken());
        }

        /// <summary>
        /// *开始操作
        /// 1.验证Session会话有效性（根据情况检测）
        /// 2.检查参数的合法性（根据情况检测）
        /// </summary>
        protected void BeginBiz(string appId = "", string appToken = "")
        {
            // Defaults used when the method has no ApiService attribute: public access, session
            // checked, no API log and an empty business flag.
            string bizFlag = "";
            bool checkSession = true;
            bool apiLogEnable = false;

            ServiceAccessLevel accessLevel = ServiceAccessLevel.Public;

            // Depth 2 skips this method and reaches the web method that called it; calling
            // BeginBiz through a helper would read the helper's attributes instead.
            MethodBase methodBase = this.GetReferenceMethod(2);
            // Inherited attributes are included, and only the first ApiService attribute found is
            // used below.
            ApiServiceAttribute[] apiServices = methodBase.GetCustomAttributes<ApiServiceAttribute>(true);

            if (apiServices.Length > 0)
            {
                accessLevel = apiServices[0].Level;
                checkSession = apiServices[0].CheckSession;
                bizFlag = apiServices[0].Description;
                apiLogEnable = apiServices[0].ApiLogEnable;
            }

            //检测AppId和AppToken
            ServiceBindIPAttribute[] ipBinders = methodBase.GetCustomAttributes<ServiceBindIPAttribute>(true);
            if (ipBinders.Length > 0)
            {
                // ipBind starts false, so an access level that is neither Public nor carries the
                // Customized bit never passes a binder and ends in W1006.
                bool ipBind = false;
                string clientIP = Context.Request.GetClientIP();

                foreach (ServiceBindIPAttribute binder in ipBinders)
                {
                    //公共方式，AppId和AppToken须为空或*，只验证IP绑定，只要其中一个绑定成功则成功
                    if (accessLevel == ServiceAccessLevel.Public)
                    {
                        // The whitespace check already covers null and empty, so a binder on a
                        // Public method may leave AppId empty, null or "*"; any other value is
                        // reported as a configuration error.
                        if (!string.IsNullOrWhiteSpace(binder.AppId) && !string.IsNullOrEmpty(binder.AppId) && binder.AppId != "*")
                            ExtendMethods.SubmitError(ErrorCodes.W6002, methodBase.Name);

                        if (!string.IsNullOrWhiteSpace(binder.AppToken) && !string.IsNullOrEmpty(binder.AppToken) && binder.AppToken != "*")
                            ExtendMethods.SubmitError(ErrorCodes.W6002, methodBase.Name);

                        // Each binder overwrites ipBind, and the loop breaks on the first match,
                        // so access passes if any single binder accepts the caller.
                        ipBind = binder.Validate(clientIP);
                    }
                    //固定方式，则进行AppId和AppToken匹配验证，必须全部匹配成功方可
                    if ((accessLevel & ServiceAccessLevel.Customized) == ServiceAccessLevel.Customized)
                    {
                        // Customized is tested as a bit flag, so a level that combines it with
                        // other bits also takes this branch. Missing AppId or AppToken values are
                        // reported as W6003, but Validate is still called afterwards.
                        if (string.IsNullOrWhiteSpace(binder.AppId) || string.IsNullOrEmpty(binder.AppId))
                            ExtendMethods.SubmitError(ErrorCodes.W6003, methodBase.Name);

                        if (string.IsNullOrWhiteSpace(binder.AppToken) || string.IsNullOrEmpty(binder.AppToken))
                            ExtendMethods.SubmitError(ErrorCodes.W6003, methodBase.Name);

                        // The appId and appToken passed into BeginBiz are compared here; both
                        // default to empty strings, so a Customized method has to pass the request
                        // values, for example from GetAppId and GetAppToken.
                        ipBind = binder.Validate(appId, appToken, clientIP);
                    }

                    // The first binder that accepts the caller stops the loop, so later binders
                    // are not checked.
                    if (ipBind)
                        break;
                }

                // Only runs when at least one binder exists; a method with no ServiceBindIP
                // attribute skips the IP check entirely.
                if (!ipBind)
                    ExtendMethods.SubmitError(ErrorCodes.W1006, clientIP);
            }

            // Starts as an empty array, so that a failed attribute lookup hands no rules to the
            // second overload instead of null.
            PramaRuleAttribute[] parmaRules = new PramaRuleAttribute[0];
            // Building the rule attributes can throw; the failure is reported and the method goes
            // on with an empty rule list.
            try
            {
                parmaRules = methodBase.GetCustomAttributes<PramaRuleAttribute>(true);
            }
            catch (System.Exception ee)
            {
                // W1005 carries the service's runtime type name, the method name and the failure
                // message.
                ExtendMethods.SubmitError(ErrorCodes.W1005, this.GetType().Name, methodBase.Name, ee.Message);
            }

            // The rules are resolved from the calling web method's attributes, so this overload
            // must be called directly from that method; the frame depth of 2 breaks if another
            // wrapper is inserted between them.
            BeginBiz(bizFlag, checkSession, apiLogEnable, parmaRules);
        }

        /// <summary>
        /// Can also be called directly by a web method that supplies its own flag, session switch,
        /// log switch and rules; the attribute reading and IP binding check of the parameterless
        /// overload are then skipped.
        /// </summary>
        protected void BeginBiz(string bizFlag, bool checkSession, bool apiLogEnable, params IPramaRule[] rules)
        {
            // Flag and log switch are stored before the once-only guard, so a second call still
            // overwrites them before it throws.
            _bizFlag = bizFlag;
            _apiLogEnable = apiLogEnable;
            
            // BeginBiz, InvokeBiz and EndBiz each run once per request, in that order;
            // ValidateCodeStructure checks all three before a successful reply.
            if (_beginBiz)
            {
                string message = "方法BeginBiz只允许调用一次。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            // Set before any check runs, so EndBiz can still tell that BeginBiz ran when one of
            // the checks below writes an error reply.
            _beginBiz = true;

            // Each HandleException can mark the request as answered; later steps check
            // HasResponsed so that only the first error reply is written.
            this.HandleException();

            //验证会话
            if (!this.HasResponsed && checkSession)
                this.ValidateSession();

            // Turns any error submitted by the session check into the reply before the parameters
            // are touched.
            this.HandleException();

            if (!this.HasResponsed)
            {
                // Parameters are loaded and validated only when neither the session check nor
                // earlier errors have produced a reply.
                Context.Request.InitialPramas();
                // The rules come from the PramaRule attributes or from the explicit arguments; the
                // HandleException call after this block turns any errors submitted during loading
                // or validation into the reply.
                Context.Request.ValidatePramas(rules);
            }

            this.HandleException();
        }

        /// <summary>
        /// Same order and once-only checks as InvokeBiz, but the handler runs on a new thread and
        /// nothing is returned, so the caller has no result to pass to EndBiz.
        /// </summary>
        protected void InvokeBizInThread(BizInLogHandler handler)
        {
            if (_handleBiz)
            {
                string message = "方法InvokeBiz只允许调用一次。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            if (!_beginBiz)
            {
                string message = "在调用方法InvokeBiz前，应该先调用BeginBiz方法。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            // Set even when the handler is null or a reply was already written, so EndBiz's
            // sequence check still passes.
            _handleBiz = true;

            if (!this.HasResponsed && handler != null)
            {

                // The worker thread is not joined, so EndBiz can write the reply before the
                // handler finishes; errors from the thread are submitted only after that point.
                Thread thread = new Thread(delegate()
                {
                    try
                    {
                        // The handler runs inside InvokeInLog with the logger that InvokeInLog
                        // supplies; its return value is discarded.
                        this.GetService<ILogService>().InvokeInLog((logger) =>
                        {
                            return handler(logger);
                        });
                    }
                    catch (System.Exception ee)
                    {
                        // The inner exception's message is preferred because wrapped exceptions,
                        // for example from reflection, carry the real cause there.
                        ExtendMethods.SubmitError(ErrorCodes.W2005, ee.InnerException != null ? ee.InnerException.Message : ee.Message, ee.ToString());
                    }
                });

                // A thread created this way is a foreground thread by default, and no timeout is
                // applied to it here.
                thread.Start();
            }
        }

        /// <summary>
        /// Threaded variant for handlers without a logger; the handler is called directly instead
        /// of through InvokeInLog.
        /// </summary>
        protected void InvokeBizInThread(BizHandler handler)
        {
            if (_handleBiz)
            {
                string message = "方法InvokeBiz只允许调用一次。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            if (!_beginBiz)
            {
                string message = "在调用方法InvokeBiz前，应该先调用BeginBiz方法。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            _handleBiz = true;

            if (!this.HasResponsed && handler != null)
            {
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        // The handler's return value is discarded; only its exceptions are
                        // reported, as W2005.
                        handler();
                    }
                    catch (System.Exception ee)
                    {
                        ExtendMethods.SubmitError(ErrorCodes.W2005, ee.InnerException != null ? ee.InnerException.Message : ee.Message, ee.ToString());
                    }
                });

                thread.Start();
            }
        }

        /// <summary>
        /// Synchronous variant: the handler's return value passes back through InvokeInLog and
        /// becomes the data to hand to EndBiz.
        /// </summary>
        protected object InvokeBiz(BizInLogHandler handler)
        {
            if (_handleBiz)
            {
                string message = "方法InvokeBiz只允许调用一次。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            if (!_beginBiz)
            {
                string message = "在调用方法InvokeBiz前，应该先调用BeginBiz方法。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            // Set before the handler runs, so a second InvokeBiz call throws even when the first
            // one's handler failed.
            _handleBiz = true;

            // Returns null when a reply was already written, when the handler is null, or when it
            // threw; failures are submitted as W2005 rather than rethrown.
            object data = null;
            if (!this.HasResponsed && handler != null)
            {
                try
                {
                    data = this.GetService<ILogService>().InvokeInLog((logger) =>
                    {
                        return handler(logger);
                    });
                }
                catch (System.Exception ee)
                {
                    ExtendMethods.SubmitError(ErrorCodes.W2005, ee.InnerException != null ? ee.InnerException.Message : ee.Message, ee.ToString());
                }
            }

            return data;
        }

        /// <summary>
        /// Synchronous variant without the log wrapper; the same null-on-skip and null-on-failure
        /// behaviour applies.
        /// </summary>
        protected object InvokeBiz(BizHandler handler)
        {
            if (_handleBiz)
            {
                string message = "方法InvokeBiz只允许调用一次。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            if (!_beginBiz)
            {
                string message = "在调用方法InvokeBiz前，应该先调用BeginBiz方法。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            _handleBiz = true;

            object data = null;
            if (!this.HasResponsed && handler != null)
            {
                try
                {
                    // A handler that throws leaves data as null, and the submitted W2005 error is
                    // expected to replace the reply when EndBiz or HandleException runs.
                    data = handler();
                }
                catch (System.Exception ee)
                {
                    ExtendMethods.SubmitError(ErrorCodes.W2005, ee.InnerException != null ? ee.InnerException.Message : ee.Message, ee.ToString());
                }
            }

            return data;
        }

        /// <summary>
        /// Success-only variant: the private WriteResponse(object, info) runs HandleException
        /// first, so any errors submitted so far replace the data with an error reply.
        /// </summary>
        protected void EndBiz(object data, RequestClientInfo info = null)
        {
            if (_endBiz)
            {
                string message = "方法EndBiz只允许调用一次。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            _endBiz = true;

            // The answered check comes before the InvokeBiz check, so an early error reply from
            // BeginBiz does not trip the sequence exception.
            if (this.HasResponsed)
                return;

            if (!_handleBiz)
            {
                string message = "在BeginBiz方法和EndBiz方法之间，应该调用InvokeBiz方法。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            RequestClientInfo rInfo = info;
            // When no client info is given, it is built from the request and the access token.
            if (info == null)
                rInfo = Context.Request.GetClientInfo(this.GetAccessToken());

            WriteResponse(data, rInfo);
        }

        /// <summary>
        /// Same as the next overload, with an empty result code.
        /// </summary>
        protected void EndBiz(bool success, string msg, object data, RequestClientInfo info = null)
        {
            EndBiz("", success, msg, data, info);
        }

        /// <summary>
        /// Lets the caller set the result code, flag and message. For example, EndBiz(false, "bad
        /// input", null) right after BeginBiz is allowed without InvokeBiz, while EndBiz(true, "",
        /// data) without InvokeBiz throws.
        /// </summary>
        protected void EndBiz(string code, bool success, string msg, object data, RequestClientInfo info = null)
        {
            if (_endBiz)
            {
                string message = "方法EndBiz只允许调用一次。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            _endBiz = true;

            if (this.HasResponsed)
                return;

            // A failure reply may skip InvokeBiz; only a successful reply requires the full
            // sequence.
            if (success && !_handleBiz)
            {
                string message = "在BeginBiz方法和EndBiz方法之间，应该调用InvokeBiz方法。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            // Submitted errors are turned into a reply here, and if they were, that reply replaces
            // the one built from these arguments.
            this.HandleException();

            if (this.HasResponsed)
                return;

            RequestClientInfo rInfo = info;
            if (info == null)
                rInfo = Context.Request.GetClientInfo(this.GetAccessToken());

            WriteResponse(code, success, msg, data, rInfo);
        }

        /// <summary>
        /// Encrypted variant: the reply is encrypted with the given key. Unlike the overload above,
        /// it requires InvokeBiz even for a failure reply.
        /// </summary>
        protected void EndBiz(string code, bool success, string msg, object data, string key, RequestClientInfo info = null)
        {
            if (_endBiz)
            {
                string message = "方法EndBiz只允许调用一次。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            _endBiz = true;

            if (this.HasResponsed)
                return;

            if (!_handleBiz)
            {
                string message = "在BeginBiz方法和EndBiz方法之间，应该调用InvokeBiz方法。";
                this.GetService<ILogService>().Warn(message);
                throw new System.Exception(message);
            }

            this.HandleException();

            if (this.HasResponsed)
                return;

            RequestClientInfo rInfo = info;
            if (info == null)
                rInfo = Context.Request.GetClientInfo(this.GetAccessToken());

            WriteResponse(code, success, msg, data, key, rInfo);
        }

        /// <summary>
        /// Called only before a successful reply; it throws unless all three stages have run.
        /// </summary>
        void ValidateCodeStructure()
        {
            if (_beginBiz && _endBiz && _handleBiz)
                return;

            throw new System.Exception("方法调用不正确，应依次调用方法BeginBiz、InvokeBiz和EndBiz。");
        }

        private void WriteResponse(string code, bool success, string msg, object data, RequestClientInfo info)
        {
            // Failure replies skip the structure check so that an error can be reported from any
            // stage.
            if (success)
                ValidateCodeStructure();

            Context.Response.AppendHeader("ContentType", "text/html;charset=utf-8");

            // The result code, flag, message and data are packed into one DataResult whose text is
            // both logged and written.
            string retVal = new DataResult(code, success, msg, data).ToString();

            // The API log gets the same plain JSON text that is written to the client, and a
            // logging failure is submitted rather than stopping the reply.
            if (_apiLogEnable)
            {
                IUILogService uiLogService = this.GetService<IUILogService>();
                if (uiLogService != null)
                {
                    try
                    {
                        uiLogService.BeginCapture();
                        // The user is fixed as "SYSTEM", the timing runs from the instance's
                        // creation to now, and the request parameters are logged as JSON text.
                        uiLogService.WebApi(ServicesContainer.ProjectId, "SYSTEM", _bizFlag, _beginTime, DateTime.Now,
                            Context.Request.GetPramaJson().ToString(), retVal, info);
                        uiLogService.CommitCapture(1000);
                    }
                    catch (System.Exception ee)
                    {
                        ExtendMethods.SubmitError(ErrorCodes.W2008, Torlador.Melbetro.Exception.OperationType.Read ,
                            ee.Message);
                    }
                }
            }

            // HasResponsed is not set here, so stages that run after this write can still see the
            // request as unanswered.
            Context.Response.Write(retVal);
        }

        /// <summary>
        /// Protected, unlike the other overload, so derived services can write an encrypted reply
        /// directly; the structure check and the logging are the same.
        /// </summary>
        protected void WriteResponse(string code, bool success, string msg, object data, string key, RequestClientInfo info)
        {
            if (success)
                ValidateCodeStructure();

            Context.Response.AppendHeader("ContentType", "text/html;charset=utf-8");

            string retVal = new DataResult(code, success, msg, data).ToString();

            if (_apiLogEnable)
            {
                IUILogService uiLogService = this.GetService<IUILogService>();
                if(uiLogService != null)
                {
                    try
                    {
                        uiLogService.BeginCapture();
                        uiLogService.WebApi(ServicesContainer.ProjectId, "SYSTEM", _bizFlag, _beginTime, DateTime.Now,
                            Context.Request.GetPramaJson().ToString(), retVal, info);
                        uiLogService.CommitCapture(1000);
                    }
                    catch (System.Exception ee)
                    {
                        ExtendMethods.SubmitError(ErrorCodes.W2008, Torlador.Melbetro.Exception.OperationType.Read,
                            ee.Message);
                    }
                }
            }

            // Only the response body is encrypted; the API log above keeps the plain text.
            string encData = Context.Encrypt("AesEncrypt", retVal, key);

            // Only the encrypted text is written; the unencrypted DataResult text reaches only the
            // API log.
            Context.Response.Write(encData);
        }

        /// <summary>
        /// Runs HandleException first; if that wrote nothing, a success reply with an empty code
        /// and message carries the data.
        /// </summary>
        private void WriteResponse(object data, RequestClientInfo info)
        {
            this.HandleException();

            if (this.HasResponsed)
                return;

            WriteResponse("", true, "", data, info);
        }

        /// <summary>
        /// Returns the current exception list of the registered IExceptionService.
        /// </summary>
        protected ExceptionObject[] GetExceptions()
        {
            return this.GetService<IExceptionService>()
                .GetExceptions();
        }
        
        /// <summary>
        /// *统一处理异常
        /// </summary>
        protected void HandleException()
        {
            // Called after each BeginBiz step, in EndBiz and in GetDes; each path that writes a
            // reply marks the request as answered, either directly or through ResponseMsg.
            IExceptionService service = this.GetService<IExceptionService>();
            
            // Without the exception service no error can be translated, so a fixed message is
            // written and the request is marked as answered.
            if (service == null)
            {
                ResponseMsg("未找到IExceptionService服务,请检查服务注册。", "未找到IExceptionService服务, 请检查服务注册。", "");
                return;
            }
            try
            {
                // The service decides, from the errors submitted so far, whether the request must
                // stop (HangUp) and with which reply data.
                ExceptionHandleResult result = service.Handle();

                if (result == null)
                {
                    ResponseMsg("服务" + service.GetType().FullName + "异常,未返回处理结果。", "ExceptionService服务,未返回处理结果。", "");
                    return;
                }

                // HangUp means the submitted errors must stop the request; when no result data is
                // given, a message naming the service is written instead.
                if (result.HangUp)
                {
                    HasResponsed = true;
                    // When result data is present, its text is written as the reply; otherwise a
                    // message naming the service type is written.
                    Context.Response.Write(result.ReusltData != null ? result.ReusltData.ToString() : 
                        "服务" + service.GetType().FullName + "未返回处理内容。");
                }
            }
            catch (System.Exception ee)
            {
                // If Handle throws, the full exception text becomes the reply, and ResponseMsg
                // marks the request as answered.
                ResponseMsg("异常处理失败：" + ee.ToString(), null, null);
            }
        }

        /// <summary>
        /// *统一处理异常
        /// </summary>
        protected void HandleException(ExceptionHandle handler)
        {
            // Passes the caller's handler to the service; the reply is written only when the
            // result asks to hang up and carries data.
            IExceptionService service = this.GetService<IExceptionService>();

            // Unlike the overload without a handler, this one expects the exception service to be
            // registered and writes only when result data exists.
            ExceptionHandleResult result = service.Handle(handler);
            if (result != null && result.HangUp && result.ReusltData != null)
            {
                HasResponsed = true;
                Context.Response.Write(result.ReusltData.ToString());
            }
        }

        /// <summary>
        /// This overload takes a string argument; the parameterless GetType() used in BeginBiz and
        /// GetDes still returns the runtime type of the service.
        /// </summary>
        protected IMyType GetType(string typeName)
        {
            return Torlador.Melbetro.ORM.MyType.GetType(typeName, true);
        }

        /// <summary>
        /// *HTTP通信
        /// </summary>
        /// <param name="data">Json格式的字符串</param>
        protected string HttpRequest(string url, string data, string authorization = "", string method = "POST", string contentType = "application/json")
        {
            // The arguments are reordered for GoSearch as url, method, content type, body and
            // authorization; the defaults send a JSON POST without authorization.
            return new Torlador.Melbetro.Net.HttpRequest().GoSearch(url, method, contentType, data, authorization);
        }

        /// <summary>
        /// Lists the API descriptions of the actual service class. It allows GET, runs without
        /// ASP.NET session state and follows the normal BeginBiz, InvokeBiz, EndBiz sequence.
        /// </summary>
        [WebMethod(EnableSession = false)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true, XmlSerializeString = true)]
        [ApiService("获取描述信息", false, ServiceAccessLevel.Public, true, false)]
        public void GetDes()
        {
            // Called directly from GetDes, so the frame lookup in BeginBiz finds GetDes and reads
            // its ApiService attribute.
            this.BeginBiz();

            object data = this.InvokeBiz(() =>
            {
                // this.GetType() is the runtime type, so a derived service lists its own methods
                // rather than only those of this base class.
                IApiDescription[] apis = this.Context.GetApiList(this.GetType());

                List<JsonObject> ds = new List<JsonObject>();

                foreach (IApiDescription des in apis)
                {
                    JsonObject jsonObject = new JsonObject();

                    jsonObject.Add("Type", des.TypeName);
                    jsonObject.Add("IsWebMethod", des.IsWebMethod);
                    jsonObject.Add("EnabledSession", des.EnableSession);
                    jsonObject.Add("CheckSession", des.CheckSession);
                    jsonObject.Add("Description", des.Description);
                    jsonObject.Add("Name", des.ServiceName);
                    jsonObject.Add("Url", des.Url);
                    jsonObject.Add("Level", des.Level.ToString());

                    List<JsonObject> pramaArray = new List<JsonObject>();
                    foreach (IPramaRule pd in des.PramaRuleList)
                    {
                        JsonObject pramaObject = new JsonObject();

                        pramaObject.Add("Name", pd.PramaName);
                        pramaObject.Add("NameCn", pd.PramaNameCN);
                        pramaObject.Add("NotEmpty", pd.NotEmpty);
                        pramaObject.Add("ValueType", pd.ValueType.ToString());
                        pramaObject.Add("TargetType", pd.TargetType.FullName);
                        // Max and Min are copied from the rule unchanged.
                        pramaObject.Add("Max", pd.Max);
                        pramaObject.Add("Min", pd.Min);
                        pramaObject.Add("RegularExpress", pd.RegularExpress);
                        // TestValue is written as an empty string for every parameter.
                        pramaObject.Add("TestValue", "");

                        pramaArray.Add(pramaObject);
                    }

                    jsonObject.Add("Pramas", pramaArray);

                    ds.Add(jsonObject);
                }

                return ds;

            });

            // Runs before EndBiz so that a W2005 error from the handler becomes the reply instead
            // of an empty success.
            this.HandleException();

            // The client info is built here and passed in, so EndBiz does not build it a second
            // time.
            RequestClientInfo info = this.Context.Request.GetClientInfo(this.GetAccessToken());
            this.EndBiz(data, info);
        }
        
        /// <summary>
        /// Writes a reply through the Context extension with an empty first argument; returnHtml
        /// and returnUrl are passed through unchanged.
        /// </summary>
        protected void ResponseMsg(string returnMsg, string returnHtml = null, string returnUrl = null)
        {
            Context.ResponseMsg("", returnMsg, returnHtml, returnUrl, true);
            // Set after writing, so later steps in the pipeline skip their own output.
            this.HasResponsed = true;
        }

        protected void ParamSaveToRedis(string keyPrefix, Torlador.Melbetro.Redis.IRedisClientService redis)
        {
            this.GetService<Torlador.Melbetro.Log.ILogService>(null, null).BeginCapture("");
            try
            {
                new Torlador.Melbetro.Redis.RedisListCacheService<Torlador.Melbetro.Core.JsonObject>(redis.GetListService(), keyPrefix)
                    .Write(Context.Request.GetClientIP().Replace('.', '_'), new Torlador.Melbetro.Core.JsonObject[] { Context.Request.GetPramaJson(true) });
            }
            catch (System.Exception ee)
            {
                this.GetService<Torlador.Melbetro.Log.ILogService>(null, null).Error(ee.ToString(), "SYSTEM", "");
            }
            this.GetService<Torlador.Melbetro.Log.ILogService>(null, null).CommitCapture();
        }

        /// <summary>
        /// Looks up a registered service for the given user; defaultValue is handed to the
        /// container together with a null middle argument.
        /// </summary>
        public T GetService<T>(string user, T defaultValue = default(T)) where T : IService
        {
            return ServicesContainer.GetService<T>(defaultValue, null, user);
        }

        /// <summary>
        /// Each call creates a new ValueConverter and converts the value to the given runtime type.
        /// </summary>
        public object ConvertTo(object value, Type targetType)
        {
            return ValueConverter.New().ConvertTo(value, targetType);
        }

        /// <summary>
        /// Generic form; default(T) is passed to the converter as the fallback value.
        /// </summary>
        public T ConvertTo<T>(object value)
        {
            return ValueConverter.New().ConvertTo<T>(value, default(T));
        }
    }
}
