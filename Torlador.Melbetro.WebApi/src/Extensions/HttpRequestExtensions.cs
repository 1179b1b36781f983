/*
 * Helpers that read an ASP.NET Core HttpRequest: they validate action arguments, build a
 * per-request dictionary of route, form and query values, and derive URL, host, port, scheme,
 * client IP, language and auth details, often from proxy-style headers before the request's own
 * properties. GetRequestData builds its dictionary once and caches it in HttpContext.Items, and
 * CheckArguments falls back to it for values the action does not bind directly. The token and
 * client-id lookups go through GetAuthorization and GetAuthorizationData, then fall back to a
 * header and then a cookie. IsApiRequest also caches its pattern-less answer in HttpContext.Items.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Controllers;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.WebApi.Attributes;
using Torlador.Melbetro.WebApi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
namespace Torlador.Melbetro.WebApi.Extensions{
    /// <summary>
    /// Request扩展
    /// </summary>
    public static class HttpRequestExtensions
    { 
        /// <summary>
        /// 参数校验
        /// </summary>
        /// <param name="request"></param>
        /// <param name="parameters"></param>
        /// <param name="actionArgs"></param>
        /// <param name="rules"></param>
        /// <returns></returns>
        internal static ErrorResult<MetaCodes>[] CheckArguments(this HttpRequest request, ParameterDescriptor[] parameters, IDictionary<string, object> actionArgs, params IArgumentRule[] rules)
        {
            // Gathers errors from two sources: the registered argument check service, then the
            // explicit rules. The array at the end is empty when nothing fails.
            var result = new List<ErrorResult<MetaCodes>>();

            // The service is optional. When GetService yields null, only the rules passed in are
            // applied.
            var service = ServicesContainer.GetService<IArgumentCheckService>();
            if (service != null)
            {
                var action = request.HttpContext.GetControllerActionDescriptor();
                // Each bound argument is checked against the current controller action by its name
                // and value.
                foreach (var key in actionArgs)
                {
                    var checkResult = service.Check(action, key.Key, key.Value);
                    result.AddRange(checkResult.ErrorList);
                }
            }

            foreach (var rule in rules)
            {
                // Rule names are normalised before lookup, e.g. " PageSize " becomes "pagesize". A
                // match in actionArgs therefore depends on that dictionary holding the lower-case
                // key (or using a case-insensitive comparer); otherwise the value comes from the
                // cached request data as a string.
                var name = rule.ArgumentName.Trim().ToLower();
                // a rule may name a request value the action takes inside a model (pagesize of a PagingQueryModel, ...)
                var item = new ArgumentValue(name, actionArgs.ContainsKey(name) ? actionArgs[name] : request.GetRequestData().Get(name)?.ToString(), false, rule);
                // Each rule's errors are appended after the service errors, so the order of the
                // result follows the order of the rules.
                result.AddRange(item.Check().ErrorList);
            }
            return result.ToArray();
        }

        /// <summary>
        /// 返回Array格式数据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static object ArrayFormat(this HttpRequest request, JsonObject data)
        {
            // Converts nested JsonObjects whose keys all parse as integers and whose values are
            // all JsonObjects into object arrays. For example, {"0":{..},"1":{..}} becomes an
            // object[] of two converted children.
            if (data == null)
            {
                return null;
            }

            int key;

            // 不含有字典项
            var result = new JsonObject("result", StringFormatType.Lower);

            var list = new List<object>();

            // 是否是数组
            var isArray = true;
            // 查找集合中的字典实例
            foreach (var item in data.Keys)
            {
                // Once a key rules out the array form, the loop stops, so children after that key
                // are left unconverted.
                if (!isArray)
                {
                    break;
                }

                // 如果子表包含字典项
                if (data[item] is JsonObject)
                {
                    // 转换该字典
                    dynamic frames = request.ArrayFormat(data[item] as JsonObject);

                    // The recursive call returns the same instance when a child was not turned
                    // into an array. Only children that actually changed are recorded for
                    // write-back.
                    if (data[item] != frames)
                    {
                        result.Set(item, frames);
                    }

                    // Array elements keep the enumeration order of data.Keys; they are not sorted
                    // by their numeric keys.
                    list.Add((object)frames);

                    // 数组判断
                    isArray = isArray && int.TryParse(item, out key);
                }
                else
                {
                    // A single non-JsonObject value, such as a number or a string, makes the whole
                    // level a dictionary rather than an array.
                    isArray = false;
                }
            }

            // An empty data object never enters the loop, so isArray stays true and an empty array
            // is returned.
            if (isArray)
            {
                return list.ToArray();
            }

            // Converted children are written back only after the loop over data.Keys ends, so data
            // is not modified while its keys are being enumerated.
            foreach (var item in result.Keys)
            {
                // 将转换之后的字典添加到原字典中
                data.Set(item, result[item]);
            }

            // The same instance that was passed in is returned, now holding any converted
            // children.
            return data;
        }

        /// <summary>
        /// 获取请求实体
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static JsonObject GetRequestData(this HttpRequest request)
        {
            try
            {
                // The first call per request builds the dictionary and caches it under
                // "___req_data". Later calls return the cached instance, so values added after the
                // first call are not seen.
                if (request.HttpContext.Items.ContainsKey("___req_data"))
                {
                    object data = null;
                    request.HttpContext.Items.TryGetValue("___req_data", out data);
                    if (data is not null)
                    {
                        // A cached entry that is not a JsonObject yields null here rather than
                        // being rebuilt.
                        return data as JsonObject;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure reading the cache is only written to the console, after which the
                // dictionary is rebuilt from the request.
                Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Error】【Http Request Extension】GetRequestData Error:{ex}");
            }

            // Sources are added in this order: route values, form fields, file descriptions, then
            // query string.
            var postData = new JsonObject();
            foreach (var item in request.RouteValues)
            {
                postData.Add(item.Key, item.Value);
            }

            // The form is read only for non-GET requests with a form content type. Accessing
            // request.Form reads the body synchronously.
            if (request.Method != "GET" && request.ContentType != null && request.HasFormContentType && request.Form != null)
            {
                foreach (var item in request.Form)
                {
                    postData.Add(item.Key, item.Value);
                }
                foreach (var file in request.Form.Files)
                {
                    // Uploaded files are stored as descriptive text (field name, file name, size),
                    // never as their content.
                    postData.Add(file.Name, $"Here is a file ,name:{file.Name},fileName:{file.FileName},size:{file.Length}");
                }
            }
            if (request.Query != null && request.Query.Count > 0)
            {
                foreach (var item in request.Query)
                {
                    postData.Add(item.Key, item.Value);
                }
            }

            // TryAdd does not overwrite an entry that appeared meanwhile. A failure is only
            // logged, and the freshly built dictionary is still returned.
            if (!request.HttpContext.Items.ContainsKey("___req_data"))
            {
                try
                {
                    request.HttpContext.Items.TryAdd("___req_data", postData);
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff")}【Error】【Http Request Extension】GetRequestData Error:{ex}");
                }
            }
            return postData;
        }

        /// <summary>
        /// 获取空键名的参数
        /// </summary>
        /// <param name="request"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetNullKeyArgument(this HttpRequest request, ArgumentNullKeyType type = ArgumentNullKeyType.All)
        {
            // The type argument is a flags value, so All can read both sources. For example, an
            // empty-key query value "a" and an empty-key form value "b" give "a,b".
            var result = "";
            if ((type & ArgumentNullKeyType.QueryString) == ArgumentNullKeyType.QueryString)
            {
                var arg = request.Query[string.Empty];
                if (!string.IsNullOrEmpty(arg))
                {
                    result = arg;
                }
            }

            // The form is touched only when the request has a form content type, so other bodies
            // are never parsed here.
            if ((type & ArgumentNullKeyType.FormData) == ArgumentNullKeyType.FormData && request.HasFormContentType)
            {
                var arg = request.Form[string.Empty];
                if (!string.IsNullOrEmpty(arg))
                {
                    result += (result.Length > 0 ? "," : "") + arg;
                }
            }
            return result;
        }

        /// <summary>
        /// request完整Url
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string Url(this HttpRequest request)
        {
            // The host comes from GetHost, so an X-Host header overrides the Host header, and a
            // trailing ":80" or ":443" is dropped. QueryString already carries its leading "?".
            var host = GetHost(request);
            var sb = new StringBuilder();
            sb.Append(request.Scheme)
            .Append("://")
            .Append(host)
            .Append(request.PathBase)
            .Append(request.Path)
            .Append(request.QueryString);

            return sb.ToString();
        }

        /// <summary>
        /// 获取请求体内容
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetRequestBody(this HttpRequest request)
        {
            var result = "";
            // Only POST bodies are read; every other method returns "".
            if (request.Method.ToUpper() == "POST")
            {
                try
                {
                    // Buffering lets the body be rewound, so it can be read here and read again
                    // later by model binding.
                    request.EnableBuffering();
                    request.Body.Position = 0;
                    // The final true (leaveOpen) keeps request.Body open when the reader is
                    // disposed. Disposing it would break later readers.
                    using (StreamReader reader = new StreamReader(request.Body, Encoding.UTF8, true, 1024, true))
                    {
                        result = reader.ReadToEndAsync().GetAwaiter().GetResult();
                    }
                    // Rewinding after the read leaves the stream where the next consumer expects
                    // it.
                    request.Body.Position = 0;
                }
                // 请求体不可用
                catch (System.Exception ex)
                {
                    // On failure the exception text goes to a LogHook with GetRequestBodyError,
                    // and the caller receives "".
                    new LogHook<MetaCodes>(MetaCodes.GetRequestBodyError, ex.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 获取客户端唯一标记
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetBrowserId(this HttpRequest request)
        {
            var value = "";

            // The lookup order is the cookie, then the browserId query value, then the request's
            // TraceIdentifier as a per-request fallback.
            request.Cookies.TryGetValue("torlador.host.id", out value);
            if (string.IsNullOrEmpty(value))
            {
                value = request.Query["browserId"];
            }
            if (string.IsNullOrEmpty(value))
            {
                return request.HttpContext.TraceIdentifier;
            }
            return value;
        }

        /// <summary>
        /// 获取请求Header值
        /// </summary>
        /// <param name="request"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetHeaderValue(this HttpRequest request, string name)
        {
            // A missing header gives "" rather than null. Several values under one name are
            // returned joined with commas.
            if (!request.Headers.ContainsKey(name))
            {
                return "";
            }
            return request.Headers[name];
        }

        /// <summary>
        /// 获取主机
        /// </summary>
        /// <param name="request"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetHost(this HttpRequest request, string name = "X-Host")
        {
            // The header named by name (X-Host by default) takes precedence over the request's
            // Host.
            var host = GetHeaderValue(request, name);
            if (string.IsNullOrEmpty(host))
            {
                host = request.Host.Value;
            }

            // Only the default ports are removed. "h:80" becomes "h", while "h:8080" is kept,
            // because its last three characters are "080". The check does not look at the scheme,
            // so "h:443" over http is also stripped.
            if (host.EndsWith(":80"))
            {
                host = host.Substring(0, host.Length - 3);
            }
            if (host.EndsWith(":443"))
            {
                host = host.Substring(0, host.Length - 4);
            }
            return host;
        }

        /// <summary>
        /// 获取域名
        /// </summary>
        /// <param name="request"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetHostName(this HttpRequest request, string name = "X-Host")
        {
            var host = GetHeaderValue(request, name);
            if (string.IsNullOrEmpty(host))
            {
                host = request.Host.Host;
            }
            // Any port is cut off, whether it came from the header or not.
            if (host.Contains(':'))
            {
                host = host.Split(':')[0];
            }
            return host;
        }

        /// <summary>
        /// 获取主机端口
        /// </summary>
        /// <param name="request"></param>
        /// <param name="hostName"></param>
        /// <param name="schemaName"></param>
        /// <returns></returns>
        public static int GetHostPort(this HttpRequest request, string hostName = "X-Host", string schemaName = "X-Scheme")
        {
            // Without the host header, the request's own port is used. If that is absent too, the
            // port follows the scheme: 443 for https, otherwise 80.
            var fullHost = GetHeaderValue(request, hostName);
            if (string.IsNullOrEmpty(fullHost))
            {
                return request.Host.Port ?? ((GetScheme(request, schemaName) == Uri.UriSchemeHttps) ? 443 : 80);
            }

            if (fullHost.Contains(":"))
            {
                // A header such as "h:8443" gives 8443. A non-numeric port makes int.Parse throw a
                // FormatException.
                return int.Parse(fullHost.Split(":")[1]);
            }

            // A header without a port falls back to the scheme's default, using the X-Scheme
            // header when present.
            var scheme = GetScheme(request, schemaName);
            return (scheme == Uri.UriSchemeHttps) ? 443 : 80;
        }

        /// <summary>
        /// 获取请求网络方式
        /// </summary>
        /// <param name="request"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetScheme(this HttpRequest request, string name = "X-Scheme")
        {
            // The X-Scheme header, when present, overrides request.Scheme; its value is returned
            // as sent.
            var scheme = GetHeaderValue(request, name);
            if (string.IsNullOrEmpty(scheme))
            {
                scheme = request.Scheme;
            }
            return scheme;
        }

        /// <summary>
        /// 获取请求网络方式及主机信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetSchemeAndHost(this HttpRequest request) => request.GetScheme() + "://" + request.GetHost();

        /// <summary>
        /// 获取客户端HTTP IP
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetClientIp(this HttpRequest request)
        {
            // Candidate addresses are collected in a fixed order with duplicates skipped, then
            // joined with commas.
            var list = new List<string>();
            var val = "";
            try
            {
                // X_FORWARDED_FOR may hold several comma-separated addresses. The parts are not
                // trimmed, and the value "unknown" is ignored in any letter case.
                val = GetHeaderValue(request.HttpContext.Request, "X_FORWARDED_FOR");
                if (!string.IsNullOrEmpty(val) && val.ToLower() != "unknown")
                    list.AddRange(val.Split(','));

                val = GetHeaderValue(request.HttpContext.Request, "REMOTE-HOST");
                if (!string.IsNullOrEmpty(val))
                {
                    if (!list.Contains(val))
                        list.Add(val);
                }

                val = GetHeaderValue(request.HttpContext.Request, "X-Real-IP");
                if (!string.IsNullOrEmpty(val))
                {
                    if (!list.Contains(val))
                        list.Add(val);
                }
                val = GetHeaderValue(request.HttpContext.Request, "HTTP_VIA");
                if (!string.IsNullOrEmpty(val))
                {
                    if (!list.Contains(val))
                        list.Add(val);
                }

                // If RemoteIpAddress is null, ToString throws here. The catch reports the error,
                // and only the addresses gathered before this point are returned.
                val = request.HttpContext.Connection.RemoteIpAddress.ToString();
                if (!string.IsNullOrEmpty(val))
                {
                    if (!list.Contains(val))
                        list.Add(val);
                }

                val = GetHeaderValue(request.HttpContext.Request, "REMOTE_ADDR");
                if (!string.IsNullOrEmpty(val))
                {
                    if (!list.Contains(val))
                        list.Add(val);
                }
            }
            catch (System.Exception ex)
            {
                // Errors are reported through ExceptionHook with W5002 instead of being rethrown,
                // so callers always get a string.
                new ExceptionHook<MetaCodes>(MetaCodes.W5002, ex.Message).Submit(Torlador.Melbetro.Exception.OperationType.CommitAndError, Log.LogSource.System);
            }
            return string.Join(",", list.Select(item => item == "::1" ? "127.0.0.1" : item).ToArray());
        }

        /// <summary>
        /// 获取HTTP请求客户端信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static IRequestClientInfo GetClientInfo(this HttpRequest request)
        {
            // The "token" header value is used as the session id for the overload below.
            var session = GetHeaderValue(request, "token");
            return GetClientInfo(request, session);
        }

        /// <summary>
        /// 获取HTTP请求客户端信息
        /// </summary>
        /// <param name="request"></param>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public static IRequestClientInfo GetClientInfo(this HttpRequest request, string sessionId)
        {
            // Most fields are copied straight from headers and the connection. ClientIp repeats
            // the header walk of GetClientIp, and RemoteHostIp is only the socket address.
            var info = new RequestClientInfo
            {
                BrowserId = request.GetBrowserId(),
                AcceptLanguage = request.GetUserLanguages(),
                ContentLength = request.ContentLength ?? 0,
                ContentType = request.ContentType,
                Cookies = request.Headers["Cookies"].ToString(),
                DNT = 0,
                RequestId = request.HttpContext.GetRequestId(),
                URL = request.Url(),
                Connection = request.HttpContext.Connection.Id,
                RemoteHostIp = request.HttpContext.Connection.RemoteIpAddress.ToString(),
                Method = request.Method,
                Origin = request.Headers["Origin"],
                UserAgent = request.Headers["User-Agent"],
                Referer = request.Headers["Referer"],
                SessionId = sessionId,
                Authorization = request.GetAuthorization(),
                ClientIp = request.GetClientIp()
            };
            if (string.IsNullOrEmpty(info.Method))
                info.Method = request.Method;
            return info;
        }

        /// <summary>
        /// 获取HTTP请求客户端语系
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string[] GetUserLanguages(this HttpRequest request)
        {
            // Languages are ordered by quality, highest first, and an entry without a quality
            // counts as 1. For example, "fr;q=0.5, en" gives ["en","fr"]. Equal qualities keep
            // header order because OrderByDescending is stable.
            return request.GetTypedHeaders().AcceptLanguage?.OrderByDescending(x => x.Quality ?? 1).Select(x => x.Value.ToString()).ToArray() ?? System.Array.Empty<string>();
        }

        /// <summary>
        /// 获取认证信息Token
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetAuthorization(this HttpRequest request)
        {
            // The lookup order is the Authorization header, then the query string (only for
            // WebSocket requests), then a cookie.
            string token = request.Headers.ContainsKey("Authorization") ? request.Headers["Authorization"].ToString() : null;
            if (string.IsNullOrEmpty(token))
            {
                if (request.HttpContext.WebSockets.IsWebSocketRequest && request.Query.ContainsKey("Authorization"))
                {
                    token = request.Query["Authorization"];
                }
            }
            if (string.IsNullOrEmpty(token))
            {
                if (request.Cookies.ContainsKey("Authorization"))
                {
                    token = request.Cookies["Authorization"];
                }
            }
            // The result is URL-decoded, so an encoded cookie or query value comes back in plain
            // form. With no source, the result is null.
            return System.Web.HttpUtility.UrlDecode(token);
        }

        /// <summary>
        /// 获取当前请求认证信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static JsonObject GetAuthorizationData(this HttpRequest request)
        {
            // Returns null when the request carries no authorization value or when no decoding
            // service is registered.
            var code = request.GetAuthorization();
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            // 获取当前授权码解析
            var validator = ServicesContainer.GetService<IAuthorizationCodeService>();
            return validator?.Decrypt(code);
        }

        /// <summary>
        /// 获取当前请求Token
        /// </summary>
        /// <param name="request"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        internal static string GetToken(this HttpRequest request, string name = "token")
        {
            // An empty name is rejected before any lookup is done.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "参数name不允许未空");
            }

            var token = "";
            // 获取当前授权码解析
            var auth = request.GetAuthorizationData();
            if (auth is not null && auth.ContainsKey(name.ToLower()))
            {
                token = auth.Get<string>(name.ToLower());
            }

            if (string.IsNullOrEmpty(token))
            {
                try
                {
                    token = request.GetHeaderValue(name);
                }
                catch (System.Exception ex)
                {
                    new ExceptionHook<MetaCodes>(MetaCodes.W8002, ex.ToString()).Submit(Torlador.Melbetro.Exception.OperationType.CommitAndError, Log.LogSource.System);
                }
            }

            if (string.IsNullOrEmpty(token) && request.Cookies.ContainsKey(name))
            {
                token = request.Cookies[name];
            }
            // Never returns null, so callers can test for "" alone.
            return token ?? "";
        }

        /// <summary>
        /// 获取当前请求客户端Id
        /// </summary>
        /// <param name="request"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        internal static string GetClientId(this HttpRequest request, string name = "clientId")
        {
            // Uses the same three-step lookup as GetToken, with "clientId" as the default name and
            // W5004 as the error code.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "参数name不允许未空");
            }

            var token = "";
            // 获取当前授权码解析
            var auth = request.GetAuthorizationData();
            if (auth is not null && auth.ContainsKey(name.ToLower()))
            {
                token = auth.Get<string>(name.ToLower());
            }

            if (string.IsNullOrEmpty(token))
            {
                try
                {
                    token = request.GetHeaderValue(name);
                }
                catch (System.Exception ex)
                {
                    new ExceptionHook<MetaCodes>(MetaCodes.W5004, ex.ToString()).Submit(Torlador.Melbetro.Exception.OperationType.CommitAndError, Log.LogSource.System);
                }
            }

            if (string.IsNullOrEmpty(token) && request.Cookies.ContainsKey(name))
            {
                token = request.Cookies[name];
            }
            return token ?? "";
        }

        /// <summary>
        /// 获取当前请求UA
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetUserAgent(this HttpRequest request)
        {
            // Unlike GetHeaderValue, a missing header gives null here, not "".
            if (!request.Headers.ContainsKey("User-Agent")) return null;
            return request.Headers["User-Agent"].ToString();
        }

        /// <summary>
        /// 获取发起当前请求的来源Url
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetUrlReferrer(this HttpRequest request)
        {
            if (!request.Headers.ContainsKey("Referer")) return null;
            return request.Headers["Referer"].ToString();
        }

        /// <summary>
        /// 获取Host
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetUrlReferrerHost(this HttpRequest request)
        {
            if (!request.Headers.ContainsKey("Referer")) return null;
            // The Uri constructor throws for a relative or malformed Referer value.
            return new Uri(request.Headers["Referer"].ToString()).Host;
        }

        /// <summary>
        /// 获取微信应用AppId
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetWechatAppId(this HttpRequest request)
        {
            string appid = "";
            var url = request.GetUrlReferrer();
            if (url is not null)
            {
                // The referrer is lower-cased before matching, so the returned id is also
                // lower-case.
                url = url.ToLower();
                if (url.StartsWith("https://servicewechat.com/"))
                {
                    url = url.Remove(0, "https://servicewechat.com/".Length);
                    // The id is the first path segment after the fixed prefix. For example,
                    // "<prefix>abc/1/page" gives "abc".
                    appid = url.Substring(0, url.IndexOf("/"));
                }
            }
            return appid;
        }

        /// <summary>
        /// 是否是ajax请求
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [SuppressMessage("Usage", "CA2208:正确初始化参数异常")]
        public static bool IsAjaxRequest(this HttpRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (request.Headers.ContainsKey("X-Requested-With"))
            {
                // The comparison ignores case, so "xmlhttprequest" also counts.
                return request.Headers["X-Requested-With"].ToString().ToLower() == "XMLHttpRequest".ToLower();
            }
            return false;
        }

        /// <summary>
        /// 是否是WebApi请求
        /// </summary>
        /// <param name="request"></param>
        /// <param name="apiPartten"></param>
        /// 正则表达式数组表示例 webapi/*
        ///      api/v1/{class}/{action}/[id]/[ac]
        /// <returns></returns>
        public static bool IsApiRequest(this HttpRequest request, params string[] apiPartten)
        {
            if (request.Path == null)
                return false;
            // The cached answer is used only for calls without patterns, since passed patterns can
            // change the outcome.
            if (request.HttpContext.Items.ContainsKey("__IsApiRequest__") && apiPartten.Length == 0)
            {
                return (bool)request.HttpContext.Items["__IsApiRequest__"];
            }

            var result = false;

            // 按指定正则匹配
            if (apiPartten.Length > 0)
            {
                foreach (var item in apiPartten)
                {
                    // Each pattern is a regular expression with one leading slash added. The path
                    // is likewise trimmed and given one leading slash. The match is not anchored,
                    // so the pattern may match anywhere in the path.
                    var regex = new Regex("/" + item.TrimStart('/'), RegexOptions.IgnoreCase);
                    if (regex.IsMatch("/" + request.Path.Value.Trim('/')))
                    {
                        result = true;
                        break;
                    }
                }
            }

            // 深度匹配：依据EndpointRouting
            if (result || apiPartten.Length == 0)
            {
                var endpoints = WebApplication.Instance.ApplicationBuilder.GetEndpointRouting();
                foreach (var endpoint in endpoints.OfType<Microsoft.AspNetCore.Routing.RouteEndpoint>())
                {
                    var regex = new Regex("^" + Regex.Replace(endpoint.RoutePattern.RawText, @"\{[^\{\}]*\}", ".*") + "$", RegexOptions.IgnoreCase);
                    if (regex.IsMatch(request.Path.Value.Trim('/')))
                    {
                        result = true;
                        break;
                    }
                }
            }

            if (apiPartten.Length == 0)
            {
                // The answer is cached only for pattern-less calls. Add is safe because such a
                // call returns early at the cache check once the key exists.
                request.HttpContext.Items.Add("__IsApiRequest__", result);
            }
            return result;
        }
    }
}
