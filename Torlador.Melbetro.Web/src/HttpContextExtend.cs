/*
 * Extension methods on HttpContext make up the request pipeline of the web API layer. Route checks
 * the access level and bound IPs, binds method parameters from the request, calls the target
 * method by reflection (inline or on a new thread) and writes the result. Problems found along the
 * way are submitted through ErrorCodes, and after each stage Route calls HandleException, whose
 * exception service may write a response. Every response writer marks the request as answered
 * through SetResponsed, and Route stops early once HasResponsed reports true. Other helpers read
 * the app id, tokens and session id, encrypt output as hex, log API traffic on a background thread
 * and cache a catalogue of a type's API methods.
 */
using Microsoft.CSharp.RuntimeBinder;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Net;
using Torlador.Melbetro.Web.Core;
using Torlador.Melbetro.Web.Log;
using Torlador.Melbetro.Web.Prama;
using Torlador.Melbetro.Web.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Web;

namespace Torlador.Melbetro.Web
{
    /// <summary>
    /// HttpContext 扩展。
    /// </summary>
    public static class HttpContextExtend
    {
        /// <summary>
        /// 检测通信IP是否存在于黑名单。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="blackList">IP黑名单。</param>
        /// <returns>检测结果（true：不存在，false：存在）。</returns>
        public static bool ValidateIPBlackList(this HttpContext context, params string[] blackList)
        {
            // Starts as "not listed", so an empty blackList always passes.
            var ret = true;
            var ip = context.Request.GetClientIP();

            foreach (var ipIter in blackList)
            {
                if (ip.ToLower() == ipIter.ToLower())
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// 检测通信IP是否合法。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="appId">应用程序Id。</param>
        /// <param name="appToken">应用令箭。</param>
        /// <param name="bindips">IP地址绑定集。</param>
        /// <returns>检测结果。</returns>
        public static bool ValidateIPAuth(this HttpContext context, string appId, string appToken, IServiceBindIP[] bindips)
        {
            // With no bindings, ret stays true and no error is submitted, so an empty binding set
            // allows every caller.
            var ret = true;
            var ip = context.Request.GetClientIP();

            if (bindips.Length > 0)
            {
                // The first binding that accepts this appId, appToken and client IP wins. If none
                // does, ret keeps the last binding's false and W1006 is submitted with the IP.
                foreach (var ipIter in bindips)
                {
                    ret = ipIter.Validate(appId, appToken, ip);
                    if (ret) break;
                }
            }
            if (!ret)
            {
                ErrorCodes.W1006.SubmitError(ip);
            }
            return ret;
        }
        /// <summary>
        /// 检测跨域通信是否合法。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="appId">应用程序Id。</param>
        /// <param name="appToken">应用令箭。</param>
        /// <param name="crossDomains">跨域通信绑定集。</param>
        /// <returns>检测结果。</returns>
        public static bool ValidateDomainAuth(this HttpContext context, string appId, string appToken, IServiceCrossDomain[] crossDomains)
        {
            var ret = false;
            // The caller is identified by the referrer's host name only. With no Referer header,
            // an empty host is passed to each binding's Validate.
            var fromUrl = context.Request.UrlReferrer == null ? "" : context.Request.UrlReferrer.Host;

            ret = true;

            // As in ValidateIPAuth, an empty binding set leaves ret true. Otherwise the first
            // binding that accepts the host ends the loop, and a full miss submits W1007 with the
            // host.
            if (crossDomains.Length > 0)
            {
                foreach (var item in crossDomains)
                {
                    ret = item.Validate(appId, appToken, fromUrl);
                    if (ret) break;
                }
            }
            if (!ret)
            {
                ErrorCodes.W1007.SubmitError(fromUrl);
            }
            return ret;
        }

        /// <summary>
        /// 预加载上下文，如IP解析等。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        public static void Initial(this HttpContext context)
        {
            // Route data is set up here before any later request reads.
            context.Request.InitialRoute();
        }
        /// <summary>
        /// 路由调用接口。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="method">接口方法实体。</param>
        /// <param name="serviceFlag">Api特性。</param>
        /// <param name="sessionId">会话ID。</param>
        /// <param name="appId">应用程序Id。</param>
        /// <param name="appToken">应用令箭。</param>
        /// <param name="accessToken">访问令箭。</param>
        /// <param name="target">接口方法所在的对象（.asmx 服务调用自身的接口时）；默认为当前的处理程序。</param>
        public static void Route(this HttpContext context, MethodInfo method, IApiService serviceFlag, string sessionId, string appId = "", string appToken = "", string accessToken = "", object target = null)
        {
            // result only carries a message for the threaded path. On the inline path it stays
            // empty and becomes the message of the default DataResult.
            var result = "";
            dynamic data = null;
            var bizFlag = "";
            var checkSession = true;
            var logEnabled = false;
            var inThread = false;
            var encryptKey = (string)null;
            var encryptHandler = (string)null;
            // Reflection needs an instance to call the method on. The explicit target is used for
            // an .asmx service calling its own method; otherwise the current handler is used.
            var caller = target ?? context.Handler;
            var level = ServiceAccessLevel.Public;

            // With no ApiService attribute, the defaults apply: public level, session check on,
            // logging off, inline execution and no encryption.
            if (serviceFlag != null)
            {
                level = serviceFlag.Level;
                checkSession = serviceFlag.CheckSession;
                bizFlag = serviceFlag.Description;
                logEnabled = serviceFlag.ApiLogEnable;
                inThread = serviceFlag.InThread;
                encryptKey = serviceFlag.EncryptKey;
                encryptHandler = serviceFlag.EncryptHandler;
            }

            var vIP = true;
            var ip = context.Request.GetClientIP();
            var sbBindIP = method.GetCustomAttributes<ServiceBindIPAttribute>(true);

            // A Public method starts as allowed. Its bind attributes must not name a specific
            // AppId or AppToken ("*" or blank is fine), and W6002 is submitted for each one that
            // does. The IP is then checked against each attribute until one accepts it.
            if (level == ServiceAccessLevel.Public)
            {
                vIP = true;

                if (sbBindIP.Length > 0)
                {
                    foreach (var item in sbBindIP)
                    {
                        if (!string.IsNullOrWhiteSpace(item.AppId) &&
                            !string.IsNullOrEmpty(item.AppId) &&
                            item.AppId != "*")
                        {
                            ErrorCodes.W6002.SubmitError(method.Name);
                        }
                        if (!string.IsNullOrWhiteSpace(item.AppToken) &&
                            !string.IsNullOrEmpty(item.AppToken) &&
                            item.AppToken != "*")
                        {
                            ErrorCodes.W6002.SubmitError(method.Name);
                        }
                        vIP = item.Validate(ip);
                        if (vIP) break;
                    }
                }
            }
            // This is a bit test, so any level that includes the Customized flag enters here. vIP
            // starts false, so a Customized method with no bind attribute always fails the IP
            // check.
            if ((level & ServiceAccessLevel.Customized) == ServiceAccessLevel.Customized)
            {
                vIP = false;
                if (sbBindIP.Length > 0)
                {
                    foreach (var item in sbBindIP)
                    {
                        // Customized bindings must name both AppId and AppToken, and W6003 is
                        // submitted for each blank one. Each binding then checks the request's
                        // appId, appToken and IP together.
                        if (string.IsNullOrWhiteSpace(item.AppId) ||
                            string.IsNullOrEmpty(item.AppId))
                        {
                            ErrorCodes.W6003.SubmitError(method.Name);
                        }
                        if (string.IsNullOrWhiteSpace(item.AppToken) ||
                            string.IsNullOrEmpty(item.AppToken))
                        {
                            ErrorCodes.W6003.SubmitError(method.Name);
                        }
                        vIP = item.Validate(appId, appToken, ip);
                        if (vIP) break;
                    }
                }

            }
            // A level that is neither Public nor includes Customized skips both blocks and keeps
            // vIP true.
            if (!vIP)
            {
                ErrorCodes.W1006.SubmitError(ip);
            }
            //fire事件
            context.HandleException(bizFlag, sessionId);
            //检测是否已经响应
            if (context.HasResponsed()) return;

            // The access token only has to be non-empty (see ValidateAccessToken) and must also
            // name a session known to SessionContainer. A failure is submitted as info, and the
            // next HandleException call gets the chance to answer it.
            if (checkSession)
            {
                if (!context.ValidateAccessToken(accessToken)) ErrorCodes.W2000.SubmitInfo();
                if (!SessionContainer.ExistSession(accessToken)) ErrorCodes.W2001.SubmitInfo();
            }

            //fire事件
            context.HandleException(bizFlag, sessionId);
            //检测是否已经响应
            if (context.HasResponsed()) return;



            // -1 means the method has no Logger parameter. Otherwise it holds the slot to fill
            // with a log service just before the call.
            var loggerIndex = -1;
            var pars = method.GetParameters();

            // One null slot is added per parameter before its value is bound. This keeps indexing
            // by parameter Position valid, and any parameter that fails to bind or has an unknown
            // attribute stays null.
            var _args = new List<object>(pars.Length);

            foreach (var parIter in pars)
            {
                _args.Add(null);
                try
                {
                    var parAttr = parIter.GetCustomAttribute<PramaAttribute>();

                    if (parAttr == null)
                    {
                        // A parameter without a Prama attribute is read by its own C# name and
                        // converted to its declared type.
                        var pData = context.Request.GetPrama(parIter.Name);
                        _args[parIter.Position] = pData.ConvertTo(parIter.ParameterType);
                    }
                    else if (parAttr is RequestPramaAttribute)
                    {
                        var pAttr = (RequestPramaAttribute)parAttr;
                        var pData = context.Request.GetPrama(pAttr.PramaName);

                        _args[parIter.Position] = pData.ConvertTo(parIter.ParameterType);
                    }
                    else if (parAttr is RequestJsonAttribute)
                    {
                        // The whole request parameter set is passed as JSON, whatever the
                        // parameter's name.
                        _args[parIter.Position] = context.Request.GetPramaJson(true);
                    }
                    else if (parAttr is RequestModelAttribute)
                    {
                        // The model is built from the request parameters to match the parameter's
                        // declared type.
                        _args[parIter.Position] = context.Request.PramaConvertToModel(parIter.ParameterType);
                    }
                    else if (parAttr is LoggerAttribute)
                    {
                        // Only the index is recorded here; the logger object is created and placed
                        // into this slot at call time.
                        loggerIndex = parIter.Position;
                    }
                    else if (parAttr is ServiceAttribute)
                    {
                        // The interface lookup is by IService's full name with case ignored (the
                        // true flag). The ArgumentException thrown here is caught just below and
                        // reported as W3009, like any other binding failure.
                        if (parIter.ParameterType.GetInterface(typeof(IService).FullName, true) == null)
                        {
                            throw new ArgumentException("指定的参数类型无效，ServiceAttribute特性参数类型必须继承Rsd.Melbetro.Core.IService接口。", parIter.Name);
                        }
                        _args[parIter.Position] = context.GetService(parIter.ParameterType, sessionId);
                    }
                    else if (parAttr is NullKeyAttribute)
                    {
                        var type = ((NullKeyAttribute)parAttr).Type;

                        _args[parIter.Position] = context.GetNullKeyPrama(type);
                    }
                }
                catch (System.Exception ex)
                {
                    // A failed binding is reported with the parameter name and full exception
                    // text, and its slot stays null.
                    ErrorCodes.W3009.SubmitError(parIter.Name, ex.ToString());
                }
            }

            //fire事件
            context.HandleException(bizFlag, sessionId);
            //检测是否已经响应
            if (context.HasResponsed()) return;

            //参数验证。
            for (var i = 0; i < pars.Length; i++)
            {
                // A null argument is never flagged. A non-null one is flagged with W3010 only if
                // its runtime type neither equals nor is assignable to the declared parameter
                // type. For example, a string bound to an int parameter that ConvertTo did not
                // convert is flagged.
                if (_args[i] != null && pars[i].ParameterType != _args[i].GetType() && !pars[i].ParameterType.IsInstanceOfType(_args[i]))
                {
                    ErrorCodes.W3010.SubmitError(pars[i].Name, pars[i].ParameterType.FullName);
                }
            }

            //fire事件
            context.HandleException(bizFlag, sessionId);
            //检测是否已经响应
            if (context.HasResponsed()) return;



            // On the inline path the method's return value becomes the response body. On the
            // threaded path the caller gets an immediate fixed message and the method's result is
            // discarded.
            if (!inThread)
            {
                // The logger comes from ServicesContainer, with a new FileLogService as the
                // fallback. Capture begins before the call so that anything the method logs is
                // grouped until CommitCapture.
                if (loggerIndex >= 0 && _args.Count > 0)
                {
                    var logger = context.GetService<ILogService>(sessionId, new FileLogService());

                    _args[loggerIndex] = logger;

                    logger.BeginCapture("");
                }
                try
                {
                    // MethodInfo.Invoke wraps exceptions thrown by the method in a
                    // TargetInvocationException, so the inner message, when there is one, is the
                    // meaningful text for W2015.
                    data = method.Invoke(caller, _args.ToArray());
                }
                catch (System.Exception ex)
                {
                    ErrorCodes.W2015.SubmitError(ex.InnerException != null ? ex.InnerException.Message : ex.Message, ex.ToString());
                }
                // This runs even when the invocation failed, because the exception was caught
                // above, so captured log entries are still committed.
                if (loggerIndex >= 0 && _args.Count > 0)
                {
                    ((ILogService)_args[loggerIndex]).CommitCapture();
                }
            }
            else
            {
                // The thread reads context, caller and _args after Route has returned. The logger
                // is placed into the argument list on that thread, and no capture is begun there.
                var t = new Thread(new ThreadStart(() =>
                {
                    var logger = context.GetService<ILogService>(sessionId, new FileLogService());

                    if (loggerIndex >= 0 && _args.Count > 0)
                    {
                        _args[loggerIndex] = logger;
                    }

                    try
                    {
                        method.Invoke(caller, _args.ToArray()) ;
                    }
                    catch (System.Exception ex)
                    {
                        // Failures on the worker thread are reported as W2005, not W2015. The
                        // response has already been written by then.
                        ErrorCodes.W2005.SubmitError(ex.InnerException != null ? ex.InnerException.Message : ex.Message, ex.ToString());
                    }
                }));
                t.Start();
                // This text becomes the message of the DataResult sent back for threaded calls,
                // with null data.
                result = "线程执行，无业务数据返回。";
                data = null;
            }
            //fire事件
            context.HandleException(bizFlag, sessionId);
            //检测是否已经响应
            if (context.HasResponsed()) return;

            //fire事件
            context.HandleException(bizFlag, sessionId);
            //检测是否已经响应
            if (context.HasResponsed()) return;

            // A method that returns an IResponseResult controls the whole response shape. Any
            // other return value, including null or void, is wrapped as a successful DataResult
            // with an empty code.
            if (data is IResponseResult)
            {
                context.ResponseData(bizFlag, (IResponseResult)data, logEnabled, encryptKey, encryptHandler);
            }
            else
            {
                context.ResponseData(bizFlag, new DataResult("", true, result, data), logEnabled, encryptKey, encryptHandler);
            }
        }
        /// <summary>
        /// 获取服务。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="type">服务类型。</param>
        /// <param name="sessionId">会话ID，IService接口及其派生类型需要。</param>
        /// <returns>实现服务类型的实体对象。</returns>
        public static IService GetService(this HttpContext context, System.Type type, string sessionId)
        {
            // The service is resolved from ServicesContainer by type alone.
            return ServicesContainer.GetService(type);
        }
        /// <summary>
        /// 获取服务。
        /// </summary>
        /// <typeparam name="T">服务类型。</typeparam>
        /// <param name="context">HttpContext。</param>
        /// <param name="sessionId">会话ID，IService接口及其派生类型需要。</param>
        /// <param name="defaultValue">服务默认值。默认 null。</param>
        /// <returns>实现服务类型的实体对象。</returns>
        public static T GetService<T>(this HttpContext context, string sessionId, T defaultValue = default(T)) where T : IService
        {
            // defaultValue is what ServicesContainer hands back when it has no registration for T.
            // This is how Route falls back to a new FileLogService.
            return ServicesContainer.GetService<T>(defaultValue);
        }
        /// <summary>
        /// 处理异常（触发异常处理事件）。
        /// </summary>
        /// <param name="context">原生的HttpContext对象。</param>
        /// <param name="bizFlag">业务标识。</param>
        /// <param name="sessionId">会话ID。</param>
        /// <param name="logEnabled">是否启用日志（默认true）。</param>
        public static void HandleException(this HttpContext context, string bizFlag, string sessionId, bool logEnabled = true)
        {
            // Each branch below that writes output goes through ResponseMsg or ResponseData, which
            // set the answered flag that Route checks right after calling this method.
            var exceptionService = context.GetService<IExceptionService>(sessionId);

            if (exceptionService == null)
            {
                // A missing exception service is treated as fatal for the request: a message is
                // written and HasResponsed becomes true.
                context.ResponseMsg(bizFlag, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "-未找到IExceptionService服务,请检查服务注册。", "未找到IExceptionService服务, 请检查服务注册。");
                return;
            }

            try
            {
                var handleResult = exceptionService.Handle();

                // A null handler result is answered with a message, and the HangUp check below is
                // then skipped.
                if (handleResult == null)
                {
                    context.ResponseMsg(bizFlag, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "-服务" + exceptionService.GetType().FullName + "异常,未返回处理结果。", "ExceptionService服务,未返回处理结果。");
                }
                // HangUp means the service wants the request stopped. Without it, nothing is
                // written and Route continues. An IResponseResult payload is sent through
                // ResponseData without encryption, and anything else is shown as a message via
                // ToString.
                if (handleResult != null && handleResult.HangUp)
                {
                    if (handleResult.ReusltData is IResponseResult)
                    {
                        context.ResponseData(bizFlag, (IResponseResult)handleResult.ReusltData, logEnabled, null, null);
                    }
                    else
                    {
                        context.ResponseMsg(bizFlag, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "-系统发生严重错误", handleResult.ReusltData == null ? "服务" + exceptionService.GetType().FullName + "未返回处理内容。" : handleResult.ReusltData.ToString());
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception from the handler itself is turned into a message response, which
                // also marks the request as answered.
                context.ResponseMsg(bizFlag, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "-异常处理失败：" + ex.ToString());
            }

        }
        /// <summary>
        /// 处理异常（触发指定的异常处理事件）。
        /// </summary>
        /// <param name="context">原生的HttpContext对象。</param>
        /// <param name="bizFlag">业务标识。</param>
        /// <param name="sessionId">会话ID。</param>
        /// <param name="handler">异常处理事件。</param>
        /// <param name="logEnabled">是否启用日志（默认true）。</param>
        public static bool HandleException(this HttpContext context, string bizFlag, string sessionId, ExceptionHandle handler, bool logEnabled = true)
        {
            var ret = true;
            // Unlike the overload above, this one does not check for a missing exception service
            // before calling Handle.
            var handleResult = context.GetService<IExceptionService>(sessionId).Handle(handler);

            // The request is stopped only when the handler hangs up and supplies data. The data's
            // ToString is written raw, with no Ajax or HTML wrapping, and false tells the caller a
            // response was sent.
            if (handleResult != null && handleResult.HangUp && handleResult.ReusltData != null)
            {
                ret = false;
                // ReusltData is already known to be non-null here, so the "-" branch is never
                // taken.
                context.Response.Write(handleResult.ReusltData == null ? "-" : handleResult.ReusltData.ToString());
                context.ApplicationInstance.CompleteRequest();
                context.SetResponsed(true);

                if (logEnabled)
                {
                    context.ApiLog(bizFlag, handleResult.ReusltData == null ? "-" : handleResult.ReusltData.ToString());
                }
            }
            return ret;
        }

        /// <summary>
        /// 响应消息。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="bizFlag">业务标识。</param>
        /// <param name="returnMsg">返回消息内容。</param>
        /// <param name="returnHtml">返回消息HTML内容。</param>
        /// <param name="returnUrl">返回Url。</param>
        /// <param name="logEnabled">是否启用日志。默认 true。</param>
        public static void ResponseMsg(this HttpContext context, string bizFlag, string returnMsg, string returnHtml = null, string returnUrl = null, bool logEnabled = true)
        {
            var message = "";

            // Ajax callers get a small object literal, and other callers get an HTML paragraph.
            // Both are ended with CompleteRequest, logged when logEnabled is set, and marked as
            // answered.
            if (context.Request.IsAjaxRequest())
            {
                var str = new StringBuilder();
                // The keys are unquoted and the values single-quoted, so the result is a
                // JavaScript object literal and not strict JSON. Values are escaped with
                // JavaScriptStringEncode. For example, only returnMsg "x" gives {msg:'x'}.
                str.Append("{");
                if (!string.IsNullOrEmpty(returnHtml))
                {
                    str.Append("data:'" + HttpUtility.JavaScriptStringEncode(returnHtml) + "'");
                }
                if (!string.IsNullOrEmpty(returnMsg))
                {
                    // The length is 1 while only "{" has been written, so a comma is added only
                    // after an earlier field.
                    if (str.Length > 1) str.Append(",");
                    str.Append("msg:'" + HttpUtility.JavaScriptStringEncode(returnMsg) + "'");
                }
                if (!string.IsNullOrEmpty(returnUrl))
                {
                    if (str.Length > 1) str.Append(",");
                    str.Append("returnUrl:'" + HttpUtility.JavaScriptStringEncode(returnUrl) + "'");
                }
                str.Append("}");

                message = str.ToString();

                context.Response.AppendHeader("ContentType", "text/html;charset=utf-8");
                context.Response.Write(message);
                context.ApplicationInstance.CompleteRequest();
            }
            else
            {
                //提示信息界面   
                var str = new StringBuilder();

                str.Append("<p style=\"width:100%;text-align:center;color:red;\">");

                if (!string.IsNullOrEmpty(returnMsg))
                {
                    // This replaces the literal four-character text backslash, r, backslash, n,
                    // not an actual line break, with an HTML break.
                    str.Append(returnMsg.Replace("\\r\\n", "<br>"));
                    str.Append("<br>");
                }

                if (!string.IsNullOrEmpty(returnHtml))
                {
                    str.Append(returnHtml.Replace("\\r\\n", "<br>"));
                }
                if (!string.IsNullOrEmpty(returnUrl))
                {
                    // returnUrl is written into the href without encoding.
                    str.Append("<br><span><a href='" + returnUrl + "'>返回</span>");
                }
                str.Append("</p>");

                message = str.ToString();

                context.Response.AddHeader("Content-Type", "text/html; charset=utf-8");
                context.Response.Write(message);
                context.ApplicationInstance.CompleteRequest();
            }
            if (logEnabled)
            {
                // The log records the exact text sent, Ajax or HTML.
                context.ApiLog(bizFlag, message);
            }

            context.SetResponsed(true);
        }
        /// <summary>
        /// 响应数据。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="bizFlag">业务标识。</param>
        /// <param name="data">响应对象。</param>
        /// <param name="apiLogEnable">是否启用Api日志。</param>
        /// <param name="encryptKey">加密密钥。</param>
        /// <param name="encryptHandler">加密句柄。</param>
        public static void ResponseData(this HttpContext context, string bizFlag, IResponseResult data, bool apiLogEnable, string encryptKey, string encryptHandler)
        {
            // The text is taken from the result's ToString, so the IResponseResult implementation
            // decides the wire format.
            context.Response.AppendHeader("ContentType", "text/html;charset=utf-8");
            var resTxt = data.ToString();

            // The log is written before encryption, so it holds the plain response text.
            if (apiLogEnable)
            {
                context.ApiLog(bizFlag, resTxt);
            }

            // Encryption needs both a handler name and a key; if either is missing, the plain text
            // is sent.
            if (string.IsNullOrEmpty(encryptHandler) || string.IsNullOrEmpty(encryptKey))
            {
                context.Response.Write(resTxt);
                context.ApplicationInstance.CompleteRequest();
                context.SetResponsed(true);
                return;
            }

            // The encrypted body is sent as a hex string (see Encrypt).
            var encValue = context.Encrypt(encryptHandler, resTxt, encryptKey);

            context.Response.Write(encValue);
            context.ApplicationInstance.CompleteRequest();
            context.SetResponsed(true);
        }
        /// <summary>
        /// 响应数据。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="bizFlag">业务标识。</param>
        /// <param name="code">响应编码。</param>
        /// <param name="success">响应状态。</param>
        /// <param name="msg">响应消息。</param>
        /// <param name="data">响应数据。</param>
        /// <param name="apiLogEnable">是否启用Api日志。</param>
        /// <param name="encryptKey">加密密钥。</param>
        /// <param name="encryptHandler">加密句柄。</param>
        public static void ResponseData(this HttpContext context, string bizFlag, string code, bool success, string msg, object data, bool apiLogEnable, string encryptKey, string encryptHandler)
        {
            // This is a convenience form that builds the DataResult from loose fields and then
            // follows the same logging and encryption path.
            context.ResponseData(bizFlag, new DataResult(code, success, msg, data), apiLogEnable, encryptKey, encryptHandler);
        }

        /// <summary>
        /// 响应Xml数据。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="bizFlag">业务标识。</param>
        /// <param name="data">响应对象。</param>
        /// <param name="apiLogEnable">是否启用Api日志。</param>
        public static void ResponseXml(this HttpContext context, string bizFlag, object data, bool apiLogEnable)
        {
            // XML output takes whatever data.ToString produces and is never encrypted; otherwise
            // it matches the plain path of ResponseData.
            context.Response.AppendHeader("ContentType", "text/html;charset=utf-8");
            var resTxt = data.ToString();

            if (apiLogEnable)
            {
                context.ApiLog(bizFlag, resTxt);
            }

            context.Response.Write(resTxt);
            context.ApplicationInstance.CompleteRequest();
            context.SetResponsed(true);
        }

        /// <summary>
        /// 记录Api接口。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="bizFlag">业务标识。</param>
        /// <param name="response">响应结果。</param>
        private static void ApiLog(this HttpContext context, string bizFlag, string response)
        {
            // Logging is skipped silently when no IUILogService is registered.
            var logSvr = context.GetService<IUILogService>("");

            if (logSvr != null)
            {
                // The client info, request time and request parameters are read here on the
                // request thread. The background thread then works only from these captured
                // values, the service and bizFlag.
                var _info = context.Request.GetClientInfo(context.GetAccessToken());
                var _requestTime = context.Timestamp;
                var _requestData = context.Request.GetPramaJson().ToString();
                var _responseData = response;

                // The thread is a background thread, so it does not keep the process alive, and
                // the response is not delayed by the log write.
                new Thread(new ThreadStart(() =>
                {
                    var exsvc = context.GetService<IExceptionService>("");
                    try
                    {
                        logSvr.BeginCapture();
                        logSvr.WebApi(ServicesContainer.ProjectId, "SYSTEM", bizFlag, _requestTime, DateTime.Now, _requestData, _responseData, _info);
                        logSvr.CommitCapture(1000, null);
                    }
                    catch (System.Exception ex)
                    {
                        // A failed log write is reported as W2008. The exception service is then
                        // run on this same thread so that the submitted error is handled there
                        // too.
                        ErrorCodes.W2008.SubmitError(OperationType.Unknown, ex.Message);
                    }
                    if (exsvc != null) exsvc.Handle();
                })) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// 检索当前会话 ID。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <returns>当前会话 ID。</returns>
        public static string GetSessionId(this HttpContext context)
        {
            // A null context yields an empty session id with no error.
            if (context == null) return "";
            // When session state is not available, for example when the handler does not enable
            // it, W1004 is submitted with this class and method name and an empty id is returned.
            if (context.Session == null)
            {
                var f = "Torlador.Melbetro.Web.HttpContextExtend";
                var m = "GetSessionId";
                ErrorCodes.W1004.SubmitError(f, m);
            }
            else
                return context.Session.SessionID;

            return "";
        }
        /// <summary>
        /// 加密数据。
        /// </summary>
        /// <param name="context">HttpContext.</param>
        /// <param name="handler">加密方法。</param>
        /// <param name="data">加密数据。</param>
        /// <param name="key">加密密钥。</param>
        /// <returns>加密后的字符串结果。</returns>
        public static string Encrypt(this HttpContext context, string handler, string data, string key)
        {
            var svc = ServicesContainer.GetService<IEncryptService>();
            // The key is supplied as a hex string and turned into bytes, and the data is encoded
            // as UTF-8. The service's result is typed dynamic, so the matching StringHelper.ToHex
            // overload is chosen at run time from what the service returns.
            dynamic encData = svc.Invoke(handler, Encoding.UTF8.GetBytes(data), StringHelper.UnHex(key));
            var re = StringHelper.ToHex(encData);

            return re;
        }

        /// <summary>
        /// 获取应用程序Id。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="name">要获取的值。</param>
        /// <returns>应用程序ID。</returns>
        public static string GetAppId(this HttpContext context, string name)
        {
            // A null or empty name throws instead of returning an empty string.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "参数name不允许未空");
            }

            var req = context.Request;
            var result = "";

            if (req != null)
            {
                try
                {
                    // The query string is read first and the form second, so when both contain the
                    // key the form value wins.
                    if (req.QueryString != null && req.QueryString.AllKeys != null && req.QueryString.AllKeys.Contains(name))
                    {
                        result = req.QueryString[name];
                    }
                    if (req.Form != null && req.Form.AllKeys != null && req.Form.AllKeys.Contains(name))
                    {
                        result = req.Form[name];
                    }
                }
                catch (System.Exception e)
                {
                    // A failure while reading the collections is reported as W5004, and whatever
                    // was read before the failure, or an empty string, is returned.
                    ErrorCodes.W5004.SubmitError(OperationType.Unknown, e.ToString());
                }
            }
            return result;
        }
        /// <summary>
        /// 获取应用令箭。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="name">要获取的值。</param>
        /// <returns>应用程序令箭。</returns>
        public static string GetAppToken(this HttpContext context, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "参数name不允许未空");
            }

            var req = context.Request;

            if (req != null)
            {
                // Unlike GetAppId, the query string value is returned first, so it wins over the
                // form when both contain the key. A missing key gives an empty string.
                if (req.QueryString != null && req.QueryString.AllKeys != null && req.QueryString.AllKeys.Contains(name))
                {
                    return req.QueryString[name];
                }
                if (req.Form != null && req.Form.AllKeys != null && req.Form.AllKeys.Contains(name))
                {
                    return req.Form[name];
                }
            }

            return "";
        }
        /// <summary>
        /// 获取用户令箭。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="session">是否获取Session的值。</param>
        /// <param name="name">要获取的值。</param>
        /// <returns>用户令箭。</returns>
        public static string GetAccessToken(this HttpContext context, bool session = false, string name = "___key")
        {
            var value = "";
            // A null or empty name falls back to "___key".
            var keyName = string.IsNullOrEmpty(name) ? "___key" : name;

            try
            {
                if (context.Request != null)
                {
                    // A non-empty form field is preferred. Otherwise HttpRequest's indexer is
                    // used, which also searches the query string, cookies and server variables.
                    if (context.Request.Form != null && !string.IsNullOrEmpty(context.Request.Form[keyName]))
                    {
                        value = context.Request.Form[keyName];
                    }
                    if (string.IsNullOrEmpty(value))
                    {
                        if (context.Request[keyName] != null)
                        {
                            value = context.Request[keyName];
                        }
                    }
                }

                // session=true replaces any value found in the request with the session id.
                if (session)
                {
                    value = context.GetSessionId();
                }
            }
            catch (System.Exception e)
            {
                // Failures are reported as W9003, and the value read so far is returned.
                ErrorCodes.W9003.SubmitError(OperationType.Unknown, LogSourceType.寄存器, e.ToString());
            }
            return value;
        }
        /// <summary>
        /// 获取用户权限验证结果。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="accessToken">用户令箭。</param>
        /// <returns>权限验证结果（true:已授权,false:未授权）。</returns>
        public static bool ValidateAccessToken(this HttpContext context, string accessToken)
        {
            // Any non-empty token counts as authorized here; Route separately requires the token
            // to exist in SessionContainer.
            return !string.IsNullOrEmpty(accessToken);
        }

        /// <summary>
        /// 加载请求参数。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="method">接口方法实体。</param>
        public static void LoadRequestPramas(this HttpContext context, MethodInfo method)
        {
            // An empty array is the fallback when reading the attributes fails, so validation
            // still runs with no rules.
            var pramaRules = new PramaRuleAttribute[] { };

            try
            {
                pramaRules = method.GetCustomAttributes<PramaRuleAttribute>(true);
            }
            catch (System.Exception e)
            {
                ErrorCodes.W1005.SubmitError(method.DeclaringType.Name, method.Name, e.Message);
            }

            var req = context.Request;

            //初始化接口参数。
            req.InitialPramas();
            //检测验证规则。
            req.ValidatePramas(pramaRules);

        }
        /// <summary>
        /// 获取空键参数。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="type">空键参数类型（允许从请求参数、Json参数、Form表单参数、QueryString参数中获取Key为空的值）。默认 All。</param>
        public static String GetNullKeyPrama(this HttpContext context, NullKeyPramaTypes type = NullKeyPramaTypes.All)
        {
            // This delegates to the request-level helper; type chooses which sources, such as
            // JSON, form or query string, may supply a value whose key is empty.
            return context.Request.GetNullKeyPrama(type);
        }
        /// <summary>
        /// 标记是否响应完成。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="value">是否响应完成。</param>
        public static void SetResponsed(this HttpContext context, bool value)
        {
            // The flag lives in the logical call context under a fixed key, not on HttpContext,
            // and the context argument is not read.
            CallContext.LogicalSetData(__name_has_responsed, value);
        }
        /// <summary>
        /// 接口是否已经响应（以完成）。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <returns>响应结果（true:已响应。flase:未响应）。</returns>
        public static bool HasResponsed(this HttpContext context)
        {
            // A flow that never called SetResponsed reads null, which counts as not answered.
            object ret = CallContext.LogicalGetData(__name_has_responsed);
            if (ret == null) return false;
            return (bool)ret;
        }

        /// <summary>
        /// 获取API目录。
        /// </summary>
        /// <param name="context">HttpContext。</param>
        /// <param name="type">Api实现类。</param>
        /// <returns>api描述信息。</returns>
        public static IApiDescription[] GetApiList(this HttpContext context, Type type)
        {
            List<IApiDescription> list = null;
            // The catalogue for each type is cached in Application state under "Des_" plus the
            // type's GUID. Only the first call for a type builds it, and later calls return a copy
            // of the cached list.
            var key = "Des_" + type.TypeGuid().ToString();

            if (context.Application[key] != null)
            {
                list = (List<IApiDescription>)context.Application[key];
            }
            else
            {
                list = new List<IApiDescription>();
                foreach (var met in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    // Public instance methods are listed if declared on the type itself or on the
                    // three built-in developer and log service classes; other inherited methods
                    // are left out.
                    if (
                        met.DeclaringType == type
                        || met.DeclaringType == typeof(Torlador.Melbetro.Web.Controllers.DeveloperController)
                        || met.DeclaringType == typeof(Torlador.Melbetro.Web.LogWebService)
                        || met.DeclaringType == typeof(Torlador.Melbetro.Web.DevWebService)
                    )
                    {
                        var isWebMethod = false;
                        var enableSession = false;
                        var address = "";
                        var checkSession = true;
                        var apiServiceType = ServiceAccessLevel.Public;
                        // A WebMethod attribute supplies EnableSession and the description. An
                        // ApiService attribute, if present, also marks the method as a web method
                        // and overrides the description, session check and level.
                        var attrs = met.GetCustomAttributes<System.Web.Services.WebMethodAttribute>(true);

                        isWebMethod = attrs.Length > 0;

                        if (isWebMethod)
                        {
                            enableSession = attrs[0].EnableSession;
                            address = attrs[0].Description;
                        }

                        var apiAttrs = met.GetCustomAttributes<ApiServiceAttribute>(true);

                        if (apiAttrs.Length > 0)
                        {
                            isWebMethod = true;
                            address = apiAttrs[0].Description;
                            checkSession = apiAttrs[0].CheckSession;
                            apiServiceType = apiAttrs[0].Level;
                        }

                        PramaRuleAttribute[] pramaRules = new PramaRuleAttribute[] { };

                        try
                        {
                            pramaRules = met.GetCustomAttributes<PramaRuleAttribute>(true);
                        }
                        catch (System.Exception e)
                        {
                            // An attribute read failure is reported as W1005 and the method is
                            // still listed, with no rules.
                            ErrorCodes.W1005.SubmitError(type.Name, met.Name, e.Message);
                        }
                        // The URL comes from the current request, so the cached list keeps the
                        // address seen by the first call. For example, a request to
                        // /api/Svc.asmx/Describe gives /api/Svc.asmx/ plus each method name.
                        var url = context.Request.Url.ToString();

                        list.Add(new ApiDescription()
                        {
                            TypeName = met.DeclaringType.FullName,
                            ServiceName = met.Name,
                            IsWebMethod = isWebMethod,
                            EnableSession = enableSession,
                            Level = apiServiceType,
                            Url = url.Substring(0, url.LastIndexOf('/')) + "/" + met.Name,
                            Description = address,
                            CheckSession = checkSession,
                            PramaRuleList = pramaRules
                        });
                    }
                }

                context.Application[key] = list;
            }
            return list.ToArray();
        }

        /// <summary>
        /// 请求响应完成标识。
        /// </summary>
        private static String __name_has_responsed = "has_responsed";
    }
}
