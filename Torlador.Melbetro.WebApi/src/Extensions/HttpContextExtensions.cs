/*
 * Extends HttpContext with helpers for a web API. It stores sign-in sessions in a cache service
 * and reads them back by the request token, and it reads request values such as language, tokens,
 * client id and uploaded files. It also maps exception-service results to response results, writes
 * JSON, HTML, XML or text bodies, builds controller settings from endpoint metadata and receives
 * pushed messages. Per-request values are memoized in HttpContext.Items, and controller settings
 * are also kept in a static dictionary shared by all requests. Each response writer returns
 * without writing once the response has started, so the first writer wins.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Net.Http.Headers;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Message;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Session;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System.Threading.Tasks;

namespace Torlador.Melbetro.WebApi.Extensions
{
    /// <summary>
    /// Static extension class whose only state is the controller-setting cache below; everything
    /// else lives in the HttpContext passed to each method.
    /// </summary>
    public static class HttpContextExtensions
    {
        /// <summary>
        /// Controller settings keyed by the controller's full type name, shared by all requests and
        /// threads for the life of the process; entries are only ever added, so the first setting
        /// built for a controller is reused by all of its actions.
        /// </summary>
        private static ConcurrentDictionary<string, IControllerSetting> __ctrlSetttingCache = new ConcurrentDictionary<string, IControllerSetting>();
        /// <summary>
        /// 登录为该上下文会话，返回SessionId
        /// </summary>
        /// <param name="context"></param>
        /// <param name="userName">登录用户账号</param>
        /// <param name="data">会话数据实体类</param>
        /// <param name="minutes">自动过期分钟数</param>
        /// <returns></returns>
        public static string SignIn(this HttpContext context, string userName, ISessionData data, int minutes = 30)
        {
            // SignIn validates data, gathers the caller's IP, host, referrer and user agent, and
            // hands them to the session cache service along with the user name and lifetime (30
            // minutes by default); the new session's ObjectKey is the returned id. A null data
            // object is rejected before any service is resolved.
            if (data == null)
            {
                throw new ArgumentNullException("data", "参数data不允许为null。");
            }
            // GetInterface with ignoreCase true finds ISerializable by full name, including
            // interfaces inherited from base types; a type without it gets a plain
            // System.Exception.
            if (data.GetType().GetInterface(typeof(ISerializable).FullName, true) == null)
            {
                throw new System.Exception("参数data必须是实现ISerializable的接口。");
            }
            ISessionCacheService sessionCacheService = ServicesContainer.GetService<ISessionCacheService>();//2023/11/24 增加了Session回话缓存服务，以取代原系统实现的Session读取与存储
            //IP地址
            string ip = context.Request.GetClientIp();
            //主机名称
            string host = context.Request.GetHost("X-Host");
            //请求地址
            string refererUrl = context.Request.GetUrlReferrer();
            //用户代理
            string userAgent = context.Request.GetUserAgent();
            //新增对象缓存并返回对象键
            Torlador.Melbetro.WebApi.Session.ISession session = sessionCacheService.AddSession(userName, data, ip, host, refererUrl, userAgent, minutes);
            // GetSession and GetSessionData later query the same cache service with the value from
            // GetRequestToken, so this key is what those reads look up.
            return session.ObjectKey;
        }
        /// <summary>
        /// Resolves the request language once per request: the first call parses the request's
        /// languages and stores the result under the Items key "_user_lang", and later calls return
        /// the stored LangCode without parsing again.
        /// </summary>
        public static LangCode GetUserLanguages(this HttpContext context)
        {
            var lang = LangCode.Default;
            if (!context.Items.TryGetValue("_user_lang", out object o_lang))
            {
                var langs = context.Request.GetUserLanguages();
                if (langs.Length > 0)
                {
                    // Only the first language is used, and hyphens become underscores, so a tag
                    // like "en-US" becomes "en_US" before ConvertTo, which is given
                    // LangCode.zh_CN.
                    lang = langs[0].Replace("-", "_").ConvertTo(LangCode.zh_CN);
                }
                else
                {
                    lang = LangCode.Default;
                }

                context.Items.TryAdd("_user_lang", lang);

            }
            else
            {
                // The cast assumes nothing else stores a non-LangCode value under this key; any
                // other value throws InvalidCastException.
                lang = (LangCode)o_lang;
            }
            return lang;
        }

        public static string GetRequestId(this HttpContext context)
        {
            // Takes the first non-null of the trace identifier, the current Activity id and the
            // connection id.
            return context.TraceIdentifier ?? System.Diagnostics.Activity.Current?.Id ?? context.Connection.Id;
        }

        public static string GetRemoteIp(this HttpContext context)
        {
            // The null-conditional turns a missing remote address into null instead of an
            // exception.
            return context.Connection.RemoteIpAddress?.ToString();
        }

        public static string GetLocalIp(this HttpContext context)
        {
            return context.Connection.LocalIpAddress.ToString();
        }

        public static Microsoft.AspNetCore.Http.IFormFileCollection GetUploadFiles(this HttpContext context)
        {
            var request = context.Request;
            // Reading Form on a non-form request throws, so the content type is checked first;
            // such callers get an empty collection rather than null.
            if (request.HasFormContentType)
            {
                return request.Form.Files;
            }
            else
            {
                return new Microsoft.AspNetCore.Http.FormFileCollection();
            }
        }
        /// <summary>
        /// Opens one read stream per uploaded file, in form order. The streams are handed back open
        /// and nothing here disposes them, so the caller owns them. Non-form requests yield an
        /// empty array.
        /// </summary>
        public static Stream[] GetAllUploadFilesStream(this HttpContext context)
        {
            List<Stream> allStreams = new List<Stream>();
            var request = context.Request;
            if (request.HasFormContentType)
            {

                foreach (var file in request.Form.Files)
                {
                    allStreams.Add(file.OpenReadStream());
                }
            }
            return allStreams.ToArray();
        }
        /// <summary>
        /// Reads the file at index fully into memory. An empty array comes back for non-form
        /// requests or when no files were sent. Only the zero-file case is checked, so index must
        /// be below the file count.
        /// </summary>
        public static byte[] GetUploadFileBytes(this HttpContext context, int index)
        {
            var request = context.Request;
            if (request.HasFormContentType)
            {
                if (request.Form.Files.Count > 0)
                {
                    return request.Form.Files[index].OpenReadStream().ToBytes();
                }
            }
            return new byte[] { };

        }
        #region 异常处理方法
        /// <summary>
        /// 异常处理
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sessionId">会话标识</param>
        /// <returns></returns>
        public static async Task<IResponseResult> HandleExceptionAsync(this HttpContext context, string sessionId = "")
        {
            // The request key is the first non-empty value of the given sessionId, the "token"
            // request value, the session id and finally the connection id, so a key is always
            // available. A non-null result that is not hung up leaves response null, and this
            // method then returns null.
            IResponseResult response = null;
            string requestToken = sessionId;

            if (string.IsNullOrEmpty(requestToken))
            {
                requestToken = context.GetRequestToken();
            }
            if (string.IsNullOrEmpty(requestToken))
            {
                requestToken = context.GetSessionId();
            }
            if (string.IsNullOrEmpty(requestToken))
            {
                requestToken = context.Connection.Id;
            }
            // The service is resolved for this request key; a null service is answered with the
            // registration-info result from NoExceptionServiceResult.
            IExceptionService _exService = ServicesContainer.GetService<IExceptionService>(null, requestToken);
            if (_exService == null)
            {
                //未授权，系统级别异常，使用自定义错误码
                response = NoExceptionServiceResult();
            }
            else
            {
                try
                {
                    var exResult = await _exService.HandleAsync();
                    // A null result gives W9002. A hung-up result with no data gives W9001. If its
                    // data is an IResponseResult, that data is passed through unchanged; any other
                    // data is wrapped in W9003. Each error result carries the service's type name
                    // as its argument.
                    if (exResult == null)
                    {
                        response = new ErrorResult<MetaCodes>(MetaCodes.W9002, new string[] { _exService.GetType().FullName });
                    }
                    if (exResult != null && exResult.HangUp)
                    {
                        if (exResult.ReusltData == null)
                        {
                            response = new ErrorResult<MetaCodes>(MetaCodes.W9001, new string[] { _exService.GetType().FullName });
                        }
                        else if (exResult.ReusltData is IResponseResult)
                        {
                            response = (IResponseResult)exResult.ReusltData;
                        }
                        else
                        {
                            response = new ErrorResult<MetaCodes>(MetaCodes.W9003, exResult.ReusltData, LangCode.Default, new string[] { _exService.GetType().FullName });
                        }
                    }

                }
                catch (System.Exception ex)
                {
                    // Any exception raised inside the try, including from HandleAsync, becomes
                    // W9005 with the message and a local timestamp, so this overload does not
                    // rethrow.
                    response = new ErrorResult<MetaCodes>(MetaCodes.W9005, ex, LangCode.Default, new string[] { ex.Message, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                }
            }
            return response;
        }
        /// <summary>
        /// Builds the W9999 result from the container's registration message and expiry; an empty
        /// expiry is shown as "0000-00-00".
        /// </summary>
        private static IResponseResult NoExceptionServiceResult()
        {
            var registInfo = new { RegistMessage = "授权信息：" + ServicesContainer.RegistMessage, ExpireAt = string.IsNullOrEmpty(ServicesContainer.ExpireAt) ? "0000-00-00" : ServicesContainer.ExpireAt };
            return new ErrorResult<MetaCodes>(MetaCodes.W9999, registInfo, LangCode.Default, new string[] { typeof(IExceptionService).FullName });
        }
        /// <summary>
        /// Variant that passes a handler delegate to the service. It returns null unless the result
        /// is hung up and carries data. IResponseResult data passes through, and other data becomes
        /// W9000 with its ToString text. There is no try/catch, so exceptions from the service
        /// reach the caller.
        /// </summary>
        public static async Task<IResponseResult> HandleExceptionAsync(this HttpContext context, ExceptionHandleDelegate handler, string sessionId = "")
        {
            IResponseResult response = null;
            // Unlike the overload above, the session id is passed as given.
            IExceptionService _exService = ServicesContainer.GetService<IExceptionService>(null, sessionId);
            if (_exService == null)
            {
                return NoExceptionServiceResult();
            }
            var exResult = await _exService.HandleAsync(handler);
            if (exResult != null && exResult.HangUp && exResult.ReusltData != null)
            {
                if (exResult.ReusltData is IResponseResult)
                {
                    response = (IResponseResult)exResult.ReusltData;
                }
                else
                {
                    response = new ErrorResult<MetaCodes>(MetaCodes.W9000, new string[] { exResult.ReusltData != null ? exResult.ReusltData.ToString() : "Service [" + _exService.GetType().FullName + "] No Respone。" });
                }
            }
            return response;
        }
        #endregion
        #region Response处理
        /// <summary>
        /// StartAsync sends the status and headers, and CompleteAsync ends the response with no
        /// body. Once the response has started this does nothing.
        /// </summary>
        public static async Task ResponseEmptyAsync(this HttpContext context)
        {
            if (context.Response.HasStarted)
            {
                return;
            }
            await context.Response.StartAsync();
            await context.Response.CompleteAsync();
        }
        /// <summary>
        /// Writes a short message, as JSON for Ajax requests and as a red, centered HTML paragraph
        /// otherwise. No status code is set, so the current status is kept.
        /// </summary>
        public static async Task ResponseMsgAsync(this HttpContext context, string returnMsg, string returnData = null, string returnUrl = null)
        {
            if (context.Response.HasStarted)
            {
                return;
            }
            string content = "";
            string contentType = "";
            // Ajax callers get a JSON object of the given fields; others get an HTML paragraph.
            if (context.Request.IsAjaxRequest())//请求为ajax请求
            {
                // With UnicodeRanges.All the encoder leaves non-ASCII text such as Chinese
                // readable, while quotes, backslashes and control characters are still escaped,
                // which keeps each quoted value valid inside the hand-built JSON.
                JavaScriptEncoder jsEncoder = JavaScriptEncoder.Create(UnicodeRanges.All);
                StringBuilder result = new StringBuilder();
                result.Append("{");
                if (!string.IsNullOrEmpty(returnData))
                {
                    result.Append("\"data\":\"" + jsEncoder.Encode(returnData) + "\"");
                }
                if (!string.IsNullOrEmpty(returnMsg))
                {
                    // A length above 1 means something already follows the opening brace, so a
                    // comma is needed. Example: returnData "x" and returnMsg "y" give
                    // {"data":"x","msg":"y"}; with all three empty the body is {}.
                    if (result.Length > 1)
                    {
                        result.Append(",");
                    }
                    result.Append("\"msg\":\"" + jsEncoder.Encode(returnMsg) + "\"");
                }
                if (!string.IsNullOrEmpty(returnUrl))
                {
                    if (result.Length > 1)
                    {
                        result.Append(",");
                    }
                    result.Append("\"returnUrl\":\"" + jsEncoder.Encode(returnUrl) + "\"");
                }
                result.Append("}");
                content = result.ToString();
                contentType = "application/json; charset=utf-8 ";
            }
            else
            {
                StringBuilder result = new StringBuilder();
                result.Append("<p style=\"width:100%;text-align:center;color:red;\">");
                if (!string.IsNullOrEmpty(returnMsg))
                {
                    // The Replace pattern is the four characters backslash, r, backslash, n, so
                    // that escaped text in the message turns into <br>; HtmlEncode runs first, so
                    // the inserted tags stay unencoded.
                    result.Append(WebUtility.HtmlEncode(returnMsg).Replace("\\r\\n", "<br>"));
                    result.Append("<br>");
                }
                if (!string.IsNullOrEmpty(returnData))
                {
                    result.Append(WebUtility.HtmlEncode(returnData).Replace("\\r\\n", "<br>"));
                }
                if (!string.IsNullOrEmpty(returnUrl))
                {
                    // The URL is HTML-encoded and placed in a single-quoted href; the link text is
                    // fixed.
                    result.Append("<br><span><a href='" + WebUtility.HtmlEncode(returnUrl) + "'>返回</span>");
                }
                result.Append("</p>");
                content = result.ToString();
                contentType = "text/html; charset=utf-8 ";
            }
            // Using the indexer when the header already exists avoids the exception that Add
            // throws for a duplicate key.
            if (context.Response.Headers.ContainsKey("Content-Type"))
            {
                context.Response.Headers["Content-Type"] = contentType;
            }
            else
            {
                context.Response.Headers.Add("Content-Type", contentType);
            }
            // The body is written as UTF-8 bytes to match the declared charset; no Content-Length
            // is set.
            var buffer = Encoding.UTF8.GetBytes(content);
            await context.Response.Body.WriteAsync(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Writes a response result as its ToString text, declared as HTML for ViewResult and as
        /// JSON for everything else. data must not be null, since ToString is called on it.
        /// </summary>
        public static async Task ResponseDataAsync(this HttpContext context, IResponseResult data)
        {
            if (context.Response.HasStarted)
            {
                return;
            }
            string type = "application/json; charset=utf-8 ";
            if (data is ViewResult)
            {
                type = "text/html; charset=utf-8 ";
            }
            if (context.Response.Headers.ContainsKey("Content-Type"))
            {
                context.Response.Headers["Content-Type"] = type;
            }
            else
            {
                context.Response.Headers.Add("Content-Type", type);
            }
            var content = data.ToString();
            var buffer = Encoding.UTF8.GetBytes(content);
            await context.Response.Body.WriteAsync(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Wraps the code, success flag, message and data in a DataResult; HandleMessageInHostAsync
        /// answers each of its checks this way.
        /// </summary>
        public static async Task ResponseDataAsync(this HttpContext context, string code, bool success, string msg, object data)
        {
            await context.ResponseDataAsync(new DataResult(code, success, msg, data));
        }
        /// <summary>
        /// 响应XML格式内容
        /// </summary>
        /// <param name="context"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static async Task ResponseXmlAsync(this HttpContext context, object data)
        {
            // Unlike the writers above, this one calls Headers.Add directly, so a Content-Type set
            // earlier makes Add throw; data must also be non-null.
            if (context.Response.HasStarted)
            {
                return;
            }
            context.Response.Headers.Add("Content-Type", "text/xml;charset=utf-8");
            string str = data.ToString();
            var buffer = Encoding.UTF8.GetBytes(str);
            await context.Response.Body.WriteAsync(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// 响应TXT格式内容
        /// </summary>
        /// <param name="context"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static async Task ResponseTxtAsync(this HttpContext context, object data)
        {
            // A null data writes an empty body; the header is added with Add, so Content-Type must
            // not already be set.
            if (context.Response.HasStarted)
            {
                return;
            }
            context.Response.Headers.Add("Content-Type", "text/plain;charset=utf-8");
            string str = data == null ? "" : data.ToString();
            var buffer = Encoding.UTF8.GetBytes(str);
            await context.Response.Body.WriteAsync(buffer, 0, buffer.Length);
        }
        #endregion

        #region Request处理
        /// <summary>
        /// Reads the Authorization header once per request and memoizes it in Items under the
        /// lowercase header name. A missing header is stored as an empty string, so the method
        /// returns "" rather than null.
        /// </summary>
        public static string GetRequestAuthorization(this HttpContext context)
        {
            string key = HeaderNames.Authorization.ToLower();// "authorization";
            if (!context.Items.ContainsKey(key))
            {
                string authorization = context.Request.GetAuthorization();
                context.Items.TryAdd(key, authorization ?? "");
            }

            return context.Items[key].ToString();

        }
        /// <summary>
        /// Returns the request value named by name ("token" by default), memoized in Items under
        /// that same name. With session true and no token, it falls back to the session id and then
        /// to the connection id, and ignores any exception from that lookup. The first call for a
        /// name fixes the cached value, so if that call stored an empty string, a later call with
        /// session true still returns it.
        /// </summary>
        public static string GetRequestToken(this HttpContext context, string name = "token", bool session = false)
        {

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "参数name不允许未空");
            }
            var request = context.Request;
            if (context.Items.ContainsKey(name))
            {
                return request.HttpContext.Items[name].ToString();
            }

            string token = request.GetToken(name);
            //从session中读取token
            if (session && string.IsNullOrEmpty(token))
            {
                try
                {
                    token = context.GetSessionId();
                    if (string.IsNullOrEmpty(token))
                    {
                        token = context.Connection.Id;
                    }
                }
                catch
                {
                }
            }

            // A null token is stored and returned as "", so callers only need to test for empty.
            request.HttpContext.Items.TryAdd(name, token ?? "");
            return token ?? "";
        }
        /// <summary>
        /// Uses the same memoize-in-Items pattern, with the Items key equal to the parameter name,
        /// so it shares that slot with any other value cached under the same name.
        /// </summary>
        public static string GetRequestClientId(this HttpContext context, string name = "clientId")
        {
            if (!context.Items.ContainsKey(name))
            {
                string clientId = context.Request.GetClientId(name);
                context.Items.TryAdd(name, clientId ?? "");
            }
            return context.Items[name].ToString();
        }
        /// <summary>
        /// Returns the session id or "". The ASP.NET_SessionId cookie is read first. Its value is
        /// replaced by Session.Id only when the service resolved for IHttpContextAccessor is itself
        /// an HttpContext and Session is not null. Any exception, such as reading Session without
        /// session middleware, is reported through an ExceptionHook with W1004 and swallowed.
        /// </summary>
        public static string GetSessionId(this HttpContext context)
        {
            var id = "";
            try
            {
                if (context.Request.Cookies.ContainsKey("ASP.NET_SessionId"))
                {
                    id = context.Request.Cookies["ASP.NET_SessionId"];
                }
                if (context.RequestServices.GetService(typeof(IHttpContextAccessor)) is HttpContext && context.Session != null)
                {
                    id = context.Session.Id;
                }
            }
            catch (System.Exception sessionEx)
            {
                new ExceptionHook<MetaCodes>(MetaCodes.W1004, new[] { sessionEx.ToString() }).Submit(OperationType.CommitAndError);
            }
            return id;
        }
        /// <summary>
        /// Looks up typed session data by the request token. A missing token and missing data are
        /// both logged as GetSessionDataFailure with the URL and a ToLongTimeStamp timestamp, and
        /// both return null instead of throwing.
        /// </summary>
        public static T GetSessionData<T>(this HttpContext context) where T : class, ISessionData, new()
        {
            var logService = ServicesContainer.GetService<ILogService>();
            string sessionId = context.GetRequestToken();
            if (string.IsNullOrEmpty(sessionId))
            {
                logService.Error(MetaCodes.GetSessionDataFailure, new string[] { "token为空。URL:" + context.Request.Url() }, DateTimeExtension.ToLongTimeStamp(DateTime.Now));
                return null;
            }
            var sessionCacheService = ServicesContainer.GetService<ISessionCacheService>();
            T data = sessionCacheService.GetSessionData<T>(sessionId);
            if (data == null)
            {
                logService.Error(MetaCodes.GetSessionDataFailure, new string[] { $"Session({sessionId})不存在。DataType:{typeof(T).FullName} URL:{context.Request.Url()}" }, DateTimeExtension.ToLongTimeStamp(DateTime.Now));
                return null;
            }
            return data;
        }
        /// <summary>
        /// 获取会话对象
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Torlador.Melbetro.WebApi.Session.ISession GetSession(this HttpContext context)
        {
            // Returns null without resolving the cache service when the request carries no token.
            string sessionId = context.GetRequestToken();
            if (string.IsNullOrEmpty(sessionId))
            {
                return null;
            }
            var sessionCacheService = ServicesContainer.GetService<ISessionCacheService>();
            return sessionCacheService.GetSession(sessionId);
        }
        /// <summary>
        /// type defaults to ArgumentNullKeyType.All and is passed straight to the request extension
        /// of the same name.
        /// </summary>
        public static string GetNullKeyArgument(this HttpContext context, ArgumentNullKeyType type = ArgumentNullKeyType.All)
        {
            return context.Request.GetNullKeyArgument(type);
        }
        /// <summary>
        /// 是否Api控制器请求
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static bool IsApiControllerRequest(this HttpContext context)
        {
            // The endpoint is set only after routing has selected one, so this returns false
            // before routing and for unmatched requests.
            var endPoint = context.Features.Get<IEndpointFeature>()?.Endpoint;
            if (endPoint == null)
            {
                return false;
            }
            return endPoint.Metadata.GetMetadata<Microsoft.AspNetCore.Mvc.ApiControllerAttribute>() != null;
        }
        /// <summary>
        /// 获取请求控制器描述符
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static ControllerActionDescriptor GetControllerActionDescriptor(this HttpContext context)
        {
            // Returns the MVC action descriptor attached to the selected endpoint, or null before
            // routing and for endpoints that are not controller actions.
            var endPoint = context.Features.Get<IEndpointFeature>()?.Endpoint;
            if (endPoint == null)
            {
                return null;
            }
            return endPoint.Metadata.GetMetadata<ControllerActionDescriptor>();
        }
        /// <summary>
        /// 获取控制器方法上的特性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="context"></param>
        /// <returns></returns>
        public static T GetActionMethodAttribute<T>(this HttpContext context) where T : Attribute
        {
            // GetMetadata<T> returns the last matching item in the endpoint metadata, which holds
            // both controller and action attributes, so an action-level attribute wins over a
            // controller-level one of the same type.
            var endPoint = context.Features.Get<IEndpointFeature>()?.Endpoint;
            if (endPoint == null)
            {
                return null;
            }
            return endPoint.Metadata.GetMetadata<T>();
        }
        /// <summary>
        /// 获取控制器标记的特性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="context"></param>
        /// <returns></returns>
        public static T GetControllerAttribute<T>(this HttpContext context) where T : Attribute
        {
            // Performs exactly the same lookup as GetActionMethodAttribute, so the result is not
            // limited to attributes on the controller class.
            var endPoint = context.Features.Get<IEndpointFeature>()?.Endpoint;
            if (endPoint == null)
            {
                return null;
            }
            return endPoint.Metadata.GetMetadata<T>();
        }
        /// <summary>
        /// 获取控制器设置
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static IControllerSetting GetControllerSetting(this HttpContext context )
        {
            // Resolves settings through three layers: the per-request Items entry
            // "__ctrl_setting", then the static cache keyed by controller type name, then a fresh
            // build from attributes that is stored in both. Without a ControllerRouteAttribute it
            // returns null and caches nothing, so the lookup repeats on every call.
            string key = "__ctrl_setting";
            if (context.Items.ContainsKey(key))
            {
                context.Items.TryGetValue(key, out object setting);
                if (setting != null)
                {
                    // The cast to the concrete ControllerSetting matches the values stored by this
                    // method, which are always built as ControllerSetting below.
                    return (ControllerSetting)setting;
                }
            }
            var des = context.GetControllerActionDescriptor();
            if (des != null)
            {
                // Without an action descriptor, as on non-controller endpoints, the static cache
                // is skipped and the setting is rebuilt on every request.
                if(__ctrlSetttingCache.ContainsKey(des.ControllerTypeInfo.FullName))
                {
                    var setting = __ctrlSetttingCache[des.ControllerTypeInfo.FullName];
                    context.Items.TryAdd(key, setting);
                    return setting;
                }
            }

            var ctrlAttribute = context.GetControllerAttribute<ControllerRouteAttribute>();
            if (ctrlAttribute == null)
            {
                return null;
            }
            // Each field prefers its dedicated attribute, then the nullable value on the route
            // attribute, then a default. Example: with no ControllerApiAccessScopeAttribute and a
            // route AccessScope of null, the scope is ApiAccessScope.Internet; the defaults for
            // level and using type are Public and ForBiz.
            ControllerSetting ctrlSetting = new ControllerSetting()
            {
                AccessLevel = (context.GetControllerAttribute<ControllerApiAccessLevelAttribute>() ?? new ControllerApiAccessLevelAttribute(ctrlAttribute.AccessLevel ?? ApiAccessLevel.Public)).AccessLevel,
                AccessScope = (context.GetControllerAttribute<ControllerApiAccessScopeAttribute>() ?? new ControllerApiAccessScopeAttribute(ctrlAttribute.AccessScope ?? ApiAccessScope.Internet)).AccessScope,
                UsingType = (context.GetControllerAttribute<ControllerApiUsingTypeAttribute>() ?? new ControllerApiUsingTypeAttribute(ctrlAttribute.UsingType ?? ApiUsingType.ForBiz)).UsingType,
                Route = ctrlAttribute
            };

            context.Items.TryAdd(key, ctrlSetting);
            if (des != null)
            {
                // TryAdd keeps the first setting stored for a controller; when two requests build
                // one at once, the request whose add is not kept still uses its own copy through
                // Items.
                __ctrlSetttingCache.TryAdd(des.ControllerTypeInfo.FullName, ctrlSetting);
            }

            return ctrlSetting;
            
        }
        #endregion
        

        #region 调试

        /// <summary>
        /// Writes only to the console, not to the log service: a millisecond timestamp, the Debug
        /// tag, filter, action, message and request URL.
        /// </summary>
        public static void LogRequsetTraceMsg(this HttpContext context, string filter, string filterAction, string msg)
        {
            string content = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Debug】【{filter}】【{filterAction}】{msg},{context.Request.Url()}";
            Console.WriteLine(content);
        }
        #endregion

        #region 消息通知服务接收端
        /// <summary>
        /// Receiver for pushed messages. It accepts only POST and checks the channel route value
        /// and the accesstoken query value with the message client host service. It then requires a
        /// multipart form with at least one file, parses the first file and hands it to the reply
        /// channel named in the message. Each failed check answers with a DataResult whose code
        /// names the failure, then returns.
        /// </summary>
        public static async Task HandleMessageInHostAsync(this HttpContext context)
        {
            string clientIp = context.Request.GetClientIp();
            if(context.Request.Method!= "POST")
            {
                await context.ResponseDataAsync("NOT_SUPPLY", false, "该接口不支持"+context.Request.Method+"请求,来自："+clientIp, new {});
                return;
            }
            var _msgClientService = ServicesContainer.GetService<Hosts.IMessageClientHostService>();
            // Both route values are read with ToString, so the route template must define channel
            // and messagetype; a missing one throws NullReferenceException.
            string channel = context.Request.RouteValues["channel"].ToString();
            string msgType = context.Request.RouteValues["messagetype"].ToString();
            var accessToken = context.Request.Query["accesstoken"];
            //检查通道编码
            if (!_msgClientService.CheckMessageChannel(channel))
            {
                await context.ResponseDataAsync("CHANNEL_ERROR", false, "非法通道", new { });
                return;
            }
            //检查主机访问令牌
            if (!_msgClientService.CheckMessageHostAccessToken(accessToken))
            {
                await context.ResponseDataAsync("TOKEN_ERROR", false, "非法请求", new { });
                return;
            }
            //检查数据
            if (!context.Request.HasFormContentType || context.Request.Form.Files.Count == 0)
            {
                await context.ResponseDataAsync("NOTIFY_ERROR", false, "NO_MESSAGE", new { });
                return;
            }
            //消息文件
            var file = context.Request.Form.Files[0];
            //记录通知日志
            new LogHook<MetaCodes>(MetaCodes.MessageNotifyFromServer, new[] { context.TraceIdentifier.ToString(), file.Name, file.FileName, context.Request.Url() }).Debug();
            // The work is awaited, so the acknowledgement below is written only after the reply
            // channel has processed the message, and exceptions from parsing or the channel
            // propagate out of this method.
            await Task.Run(async () => {
                byte[] uploadDataBytes = context.GetUploadFileBytes(0);
                if (uploadDataBytes.Length == 0)
                {
                    // After this answer the response has started, so the acknowledgement written
                    // after Task.Run becomes a no-op and the client sees MESSAGE_NO_DATA.
                    await context.ResponseDataAsync("MESSAGE_NO_DATA", false, "消息数据为空", new { });
                    Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")+"-[MESSAGE_NO_DATA] 收到的消息数据为空");
                    return;
                }
                // FromIp is set to the client IP read at the start, the same address quoted in the
                // non-POST rejection.
                MessageEntity messageInfo = MessageEntity.Parse(uploadDataBytes, MessageFromHostType.Server);
                messageInfo.FromIp = clientIp;
                var client = ServicesContainer.GetService<IClientMessageSendChannelHubService>();
                // The reply channel comes from the ReplayChannelName carried inside the message,
                // not from the channel route value checked earlier.
                var replyChannel = client.GetChannel<IClientMessageChannel>(messageInfo.ReplayChannelName);
                await replyChannel.OnReceivedAsync(messageInfo);
            });
            await context.ResponseDataAsync("CLIENT_HAS_RECIVED_MESSAGE", true, "消息已收到", new { });
        }
        #endregion
    }
}
