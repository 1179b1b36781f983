/*
 * Collects a request's route values, form fields and query-string values into one
 * name-to-PramaValue dictionary kept in CallContext logical data, so every call on the same
 * logical call context sees the same parameters. LoadPramas turns form keys into a nested
 * JsonObject tree and caches it under one slot. InitialPramas copies that tree's top-level entries
 * into the dictionary held under a second slot, which InitialRoute and ValidatePramas also create
 * or reuse. ExistsPrama, GetPrama and GetPramaValue throw if no dictionary exists yet, so
 * InitialPramas, InitialRoute or ValidatePramas must run first in that context. The other helpers
 * save uploaded files, refusing listed extensions, and read client network details.
 */
using Torlador.Melbetro.BizModel;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Web.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using System.Web;

namespace Torlador.Melbetro.Web
{
    public static class HttpRequestExtend
    {
        /// <summary>
        /// Logical-data slot for the JsonObject tree cached by LoadPramas.
        /// </summary>
        static string __name_pramas_json = "pramas_json";
        /// <summary>
        /// Logical-data slot for the shared parameter dictionary; every writer in this class stores
        /// lower-cased keys, and lookups lower-case the name to match.
        /// </summary>
        static string __name_pramas = "pramas";

        /// <summary>
        /// 初始化路由参数
        /// </summary>
        /// <param name="request"></param>
        public static void InitialRoute(this HttpRequest request)
        {
            // Reuse the dictionary if another method already stored it in this logical context;
            // otherwise create it and store it at once, so later calls add to the same instance.
            Dictionary<string, PramaValue> pramas = null;
            var data = CallContext.LogicalGetData(__name_pramas);
            if (data == null)
            {
                pramas = new Dictionary<string, PramaValue>();
                CallContext.LogicalSetData(__name_pramas, pramas);
            }
            else
            {
                pramas = (Dictionary<string, PramaValue>)data;
            }

            // Removes every slash from PathInfo, so "/list/" gives "list" and "/a/b" gives "ab".
            string action = request.PathInfo.Replace("/", "");

            if (!string.IsNullOrEmpty(action))
            {
                string key = "action";

                // Always overwrites an existing "action" entry, and runs before route values are
                // copied, so the path segment wins over a route value of the same name.
                pramas[key] = new PramaValue(key, action, true,
                    new PramaRuleAttribute(key, key, 1, 150, true, "index"));
            }

            //将路由参数加载到参数体
            if (request.RequestContext.RouteData != null)
            {
                var keys = request.RequestContext.RouteData.Values.Keys;
                foreach (var key in keys)
                {
                    // A route value is added only when its lower-cased key is absent, so entries
                    // already present, including "action", keep priority; the rule keeps the key's
                    // original case.
                    if (!pramas.ContainsKey(key.ToLower()))
                    {
                        pramas[key.ToLower()] = new PramaValue(key.ToLower(), request.RequestContext.RouteData.Values[key].ToString(), true,
                           new PramaRuleAttribute(key, key, 1, 150, true, null));
                    }
                }
            }


        }

        #region 参数

        /// <summary>
        /// Builds the parameter tree once per logical call context and returns the cached instance
        /// after that. Each form key is split into runs of word characters, one run per nesting
        /// level, and the last run receives the value: "user[name]" and "user.name" both become
        /// root.user.name. Query-string keys are added flat at the root. Any exception ends the
        /// work early, and the partly built tree is still cached.
        /// </summary>
        private static JsonObject LoadPramas(this HttpRequest request)
        {
            var cachedJson = CallContext.LogicalGetData(__name_pramas_json);

            if (cachedJson != null)
            {
                // The cached object is shared, so in-place changes made later (ArrayFormat writes
                // into nested objects) are seen by every later caller.
                return (JsonObject)cachedJson;
            }

            JsonObject json = new JsonObject("root");

            #region 过滤表单数据


            // These survive across iterations; lastKey ends up holding the last non-empty run of
            // the key.
            JsonObject current = null;
            string lastKey = "";
            JsonObject parent = null;

            try
            {
                foreach (string key in request.Form.AllKeys)
                {
                    if (key == null)
                    {
                        continue;
                    }

                    // Reset for each form key so every path starts again from the root.
                    current = null;
                    parent = json;

                    // The pattern also matches empty strings at each bracket or dot; those matches
                    // are skipped just below.
                    foreach (Match match in Regex.Matches(key.Trim(), @"([\w]*)", RegexOptions.IgnoreCase))
                    {
                        if (match.Length == 0)
                        {
                            continue;
                        }

                        lastKey = match.Value;

                        // The first run is looked up on the root; each later run is looked up on
                        // the node found or created for the run before it.
                        if (current == null)
                        {
                            current = json;
                        }
                        else
                        {
                            current = parent;
                        }

                        // An existing node is reused, so "user[name]" and "user[age]" fill one
                        // "user" object; the placeholder for the last run is replaced by the value
                        // below.
                        if (current.ContainsKey(lastKey))
                        {
                            parent = (JsonObject)current[lastKey];
                        }
                        else
                        {
                            parent = new JsonObject(lastKey);
                            current.Add(lastKey, parent);
                        }
                    }
                    //判断是否为数组[，如果为数组则不进行转换，由系统进行转换
                    if (key.EndsWith("[]"))
                    {
                        current[lastKey] = request.Form[key].Split(',');
                    }
                    else
                    {
                        current[lastKey] = request.Form[key];
                    }
                }

                // Query keys are lower-cased and added only at the root, never nested, and only
                // when the root has no such key yet, so form values take precedence.
                foreach (var key in request.QueryString.AllKeys)
                {
                    if (key != null && !json.ContainsKey(key.ToLower()))
                    {
                        json.Add(key.ToLower(), request.QueryString[key]);
                    }
                }
            }
            catch
            {
                //忽略data不可用异常
            }

            #endregion

            //加缓存
            CallContext.LogicalSetData(__name_pramas_json, json);

            return json;
        }


        /// <summary>
        /// 初始化请求参数
        /// </summary>
        /// <param name="request"></param>
        public static Dictionary<string, PramaValue> InitialPramas(this HttpRequest request)
        {
            Dictionary<string, PramaValue> pramas = null;
            // Loads or reuses the cached tree before the dictionary is touched.
            JsonObject json = request.LoadPramas();

            var data = CallContext.LogicalGetData(__name_pramas);
            if (data == null)
            {
                pramas = new Dictionary<string, PramaValue>();
                CallContext.LogicalSetData(__name_pramas, pramas);
            }
            else
            {
                pramas = (Dictionary<string, PramaValue>)data;
            }

            // Only top-level keys are copied. Nested objects pass through ArrayFormat, so
            // "items[0][id]" and "items[1][id]" become a two-element JsonObject array under
            // "items". Each entry is marked existing with no rule and overwrites any entry of the
            // same name, including ones InitialRoute added with rules.
            foreach (string key in json.Keys)
            {
                if (json[key] is JsonObject)
                {
                    pramas[key.ToLower()] = new PramaValue(key.ToLower(),
                        request.ArrayFormat((JsonObject)json[key]), true, null);
                }
                else
                {
                    pramas[key.ToLower()] = new PramaValue(key.ToLower(),
                        json[key], true, null);
                }
            }

            // The "___key" entry is added only when the request did not supply it; it is marked
            // absent with a null value but carries a rule, so it can still be converted or
            // validated.
            if (!pramas.ContainsKey("___key"))
            {
                pramas["___key"] = new PramaValue("___key",
                    null, false,
                    new PramaRuleAttribute("___key", "token", 20, 50, false, ""));
            }

            return pramas;
        }

        /// <summary>
        /// 验证参数
        /// </summary>
        public static void ValidatePramas(this HttpRequest request, params IPramaRule[] rules)
        {
            // Creates the shared dictionary when it is missing, so validation can run before
            // InitialPramas.
            Dictionary<string, PramaValue> pramas = null;

            var data = CallContext.LogicalGetData(__name_pramas);
            if (data == null)
            {
                pramas = new Dictionary<string, PramaValue>();
                CallContext.LogicalSetData(__name_pramas, pramas);
            }
            else
            {
                pramas = (Dictionary<string, PramaValue>)data;
            }
            if (rules != null)
            {
                foreach (var rule in rules)
                {
                    // Trimmed and lower-cased to match the stored keys; rules run in the order
                    // given, and a later rule for the same name replaces the earlier one on the
                    // entry.
                    var prama = rule.PramaName.Trim().ToLower();

                    // A missing parameter gets a placeholder marked absent with a null value, so
                    // the rule still checks it and later lookups find the entry with its rule.
                    if (!pramas.ContainsKey(prama))
                    {
                        pramas[prama] = new PramaValue(prama, null, false, rule);
                    }

                    pramas[prama].Validate(rule);
                }
            }

        }

        #endregion

        #region 工具方法

        /// <summary>
        /// 数组格式化
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static object ArrayFormat(this HttpRequest request, JsonObject data)
        {
            // Recursive. Returns a JsonObject array of the children when every key parses as an
            // integer and every child is an object. Otherwise it returns the same object, with
            // converted children written back into it. An empty object has no keys, so isArray
            // stays true and it becomes an empty array.
            if (data == null)
            {
                return null;
            }

            int arraykey = 0;
            JsonObject newdata = new JsonObject("result");
            var datalist = new List<JsonObject>();

            bool isArray = true;
            foreach (var key in data.Keys)
            {
                // Once a key rules out an array, the loop stops, so children after that point are
                // left unconverted.
                if (!isArray)
                {
                    break;
                }

                if (data[key] is JsonObject)
                {
                    // Converts the child first; a changed result (an array) is staged in newdata
                    // and written back after the loop, so data is not changed while its keys are
                    // enumerated.
                    var formattedChild = request.ArrayFormat((JsonObject)data[key]);
                    if (data[key] != formattedChild)
                    {
                        newdata.Set(key, formattedChild);
                    }

                    // The list keeps the child object itself, which the recursive call has already
                    // updated in place unless it became an array.
                    datalist.Add((JsonObject)data[key]);

                    // Any integer text passes, so keys "5" and "9" also count; key order is not
                    // checked.
                    isArray = isArray && int.TryParse(key, out arraykey);
                    continue;
                }
                // A non-object child, such as a string or string array, makes this level a plain
                // object.
                isArray = false;
            }

            if (isArray)
            {
                return datalist.ToArray();
            }

            // Writes the converted children back into the original object, which is shared with
            // the cached tree.
            foreach (var key in newdata.Keys)
            {
                data.Set(key, newdata[key]);
            }

            return data;
        }

        /// <summary>
        /// 参数是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool ExistsPrama(this HttpRequest request, string name)
        {
            Dictionary<string, PramaValue> pramas = (Dictionary<string, PramaValue>)CallContext.LogicalGetData(__name_pramas);

            if (pramas == null)
            {
                throw new System.Exception("参数未初始化，请在InitialPramas调用后请求该方法。");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // Case-insensitive through lower-casing; entries added as placeholders by
            // ValidatePramas or "___key" also count as existing.
            return pramas.ContainsKey(name.ToLower());
        }

        /// <summary>
        /// 获取请求数据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetRequestData(this HttpRequest request, string name)
        {
            // Reads the raw collections, not the shared dictionary, so it works without
            // initialization; the query string wins unless its value is missing or only
            // whitespace, in which case the form value is used.
            string val = request.QueryString[name];

            if (string.IsNullOrWhiteSpace(val) || string.IsNullOrEmpty(val))
            {
                val = request.Form.Get(name);
            }

            return val;
        }


        /// <summary>
        /// 获取空键请求参数
        /// </summary>
        /// <param name="request"></param>
        /// <param name="type">空键参数类型</param>
        /// <returns></returns>
        public static string GetNullKeyPrama(this HttpRequest request, NullKeyPramaTypes type = NullKeyPramaTypes.All)
        {
            // The collections store a value sent without a name under a null key, e.g. the bare
            // "abc" in "?abc". When both sources are selected and filled, they are joined with a
            // comma: query "a" and form "b" give "a,b".
            string jsonstr = "";
            if ((type & NullKeyPramaTypes.QueryString) == NullKeyPramaTypes.QueryString)
            {
                var value = request.QueryString[null];
                if (!string.IsNullOrEmpty(value))
                {
                    jsonstr = value;
                }
            }
            if ((type & NullKeyPramaTypes.FormData) == NullKeyPramaTypes.FormData)
            {
                var value = request.Form[null];
                if (!string.IsNullOrEmpty(value))
                {
                    jsonstr += (jsonstr.Length > 0 ? "," : "") + value;
                }
            }

            return jsonstr;
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static PramaValue GetPrama(this HttpRequest request, string name)
        {
            Dictionary<string, PramaValue> pramas = (Dictionary<string, PramaValue>)CallContext.LogicalGetData(__name_pramas);

            if (pramas == null)
            {
                throw new System.Exception("参数未初始化，请在InitialPramas调用后请求该方法。");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (pramas.ContainsKey(name.ToLower()))
            {
                return pramas[name.ToLower()];
            }
            else
            {
                // An unknown name gets a fresh value that keeps the caller's casing, is marked
                // absent and has no rule; it is not added to the dictionary, and converting it or
                // calling ToString reports W3000.
                return new PramaValue(name, null, false, null);
            }
        }
        /// <summary>
        /// 获取参数数据，转换到类型
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T GetPramaValue<T>(this HttpRequest request, string name)
        {
            Dictionary<string, PramaValue> pramas = (Dictionary<string, PramaValue>)CallContext.LogicalGetData(__name_pramas);

            if (pramas == null)
            {
                throw new System.Exception("参数未初始化，请在InitialPramas调用后请求该方法。");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (pramas.ContainsKey(name.ToLower()))
            {
                // Converts through PramaValue.ConvertTo, which reports W3000 for entries without a
                // rule, such as those copied by InitialPramas.
                return pramas[name.ToLower()].ConvertTo<T>();
            }
            else
            {
                // A missing name yields default(T) directly; no rule default is consulted.
                return default(T);
            }
        }

        /// <summary>
        /// 获取参数转换后的实体类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T PramaConvertToModel<T>(this HttpRequest request)
        {
            // Works without InitialPramas because LoadPramas builds the tree itself; the whole
            // tree, query entries included, is written as JSON text and read back as T.
            JsonObject json = request.LoadPramas();
            if (json == null)
            {
                throw new System.Exception("参数未初始化，请在InitialPramas调用后请求该方法。");
            }

            return Helpers.JsonHelper.FormatJsonString<T>(json.ToString());
        }

        /// <summary>
        /// 获取参数转换后的实体类型
        /// </summary>
        /// <param name="targetType"></param>
        /// <returns></returns>
        public static object PramaConvertToModel(this HttpRequest request, Type targetType)
        {
            // Same path as the generic overload, with the target type given at run time.
            JsonObject json = request.LoadPramas();
            if (json == null)
            {
                throw new System.Exception("参数未初始化，请在InitialPramas调用后请求该方法。");
            }

            return Helpers.JsonHelper.FormatJsonString(json.ToString(), targetType);
        }

        /// <summary>
        /// 获取请求参数Json
        /// </summary>
        /// <returns></returns>
        public static JsonObject GetPramaJson(this HttpRequest request, bool throwError = true)
        {
            // Returns the shared cached tree, so changes the caller makes are seen by later calls
            // in the same logical context.
            JsonObject json = request.LoadPramas();
            if (json == null)
            {
                if (throwError)
                {
                    throw new System.Exception("参数未初始化，请在InitialPramas调用后请求该方法。");
                }
                else
                {
                    json = new JsonObject();
                }
            }

            return json;
        }

        /// <summary>
        /// 保存上传附件
        /// </summary>
        /// <param name="path">附件存放位置</param>
        /// <returns>文件路径集合</returns>
        public static string[] SaveUploadFile(this HttpRequest request, string path = "upload")
        {
            // Each posted file is saved under a new GUID prefix plus its own name in the mapped
            // folder, which is created if missing; the physical paths, joined with "/", are
            // returned in posting order, and no files gives an empty array.
            List<string> results = new List<string>();

            foreach (string key in request.Files.AllKeys)
            {
                HttpPostedFile file = request.Files[key];

                string pathtemp = request.RequestContext.HttpContext.Server.MapPath(path);
                if (!Directory.Exists(pathtemp))
                {
                    Directory.CreateDirectory(pathtemp);
                }
                // GetFileName drops any directory part of the name the client sent, and the GUID
                // prefix keeps two uploads of the same name apart.
                string name = Guid.NewGuid().ToString() + "_" + Path.GetFileName(file.FileName);
                // The check runs before saving; the throw stops the loop, and files already saved
                // by this call stay on disk.
                if (IsServerExecutable(name))
                {
                    throw new System.Exception("不允许上传该类型的文件。");
                }

                file.SaveAs(pathtemp + "/" + name);

                results.Add(pathtemp + "/" + name);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Compared without regard to case; each entry has a leading dot to match what
        /// Path.GetExtension returns.
        /// </summary>
        private static readonly HashSet<string> __server_executable_exts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".aspx", ".asp", ".asa", ".ashx", ".asmx", ".ascx", ".asax", ".axd", ".svc", ".soap", ".rem",
            ".cshtml", ".vbhtml", ".master", ".config", ".cer", ".cdx", ".shtml", ".shtm", ".stm",
            ".xamlx", ".xoml", ".rules"
        };

        /// <summary>
        /// 是否为服务端可执行的文件类型
        /// </summary>
        private static bool IsServerExecutable(string fileName)
        {
            // Trailing dots and spaces are trimmed first, so "page.aspx. " is checked as ".aspx";
            // a name with no extension gives "" and passes.
            string ext = Path.GetExtension(fileName.TrimEnd('.', ' '));
            return __server_executable_exts.Contains(ext);
        }

        #endregion

        #region 用户网络环境

        /// <summary>
        /// 获取浏览器识别Id
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetBrowserId(this HttpRequest request)
        {
            return request.Browser.Id;
        }

        /// <summary>
        /// 获取客户端IP
        /// </summary>
        /// <returns></returns>
        public static string GetClientIP(this HttpRequest request)
        {
            List<string> ips = new List<string>();

            string ip = "";
            try
            {
                // Sources are tried in this order, and each later one only if nothing has been
                // collected: X-Forwarded-For, X-Real-IP, REMOTE_ADDR, Via. A forwarded value of
                // "unknown" in any case is ignored.
                ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];

                if (!string.IsNullOrEmpty(ip) && ip.ToLower() != "unknown")
                {
                    ips.AddRange(ip.Split(','));
                }

                if (ips.Count == 0)
                {
                    ip = request.ServerVariables["HTTP_X_REAL_IP"];
                    if (!string.IsNullOrEmpty(ip))
                    {
                        ips.Add(ip);
                    }
                }

                if (ips.Count == 0)
                {
                    ip = request.ServerVariables["REMOTE_ADDR"];
                    if (!string.IsNullOrEmpty(ip))
                    {
                        ips.Add(ip);
                    }
                }

                if (ips.Count == 0)
                {
                    ip = request.ServerVariables["HTTP_VIA"];
                    if (!string.IsNullOrEmpty(ip))
                    {
                        ips.Add(ip);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure while reading server variables is reported as W5002; what was
                // collected so far is kept, and UserHostAddress is used if nothing was.
                ErrorCodes.W5002.SubmitError(OperationType.SystemError, ex.Message);
            }

            if (ips.Count == 0)
            {
                ips.Add(request.UserHostAddress);
            }

            return string.Join(",", ips);
        }

        /// <summary>
        /// 获取客户端IP
        /// </summary>
        /// <returns></returns>
        public static string GetHostAddress(this HttpRequest request)
        {
            return request.UserHostAddress;
        }

        /// <summary>
        /// 获取客户端主机名
        /// </summary>
        /// <returns></returns>
        public static string GetHostName(this HttpRequest request)
        {
            return request.UserHostName;
        }

        /// <summary>
        /// 获取请求用户端
        /// </summary>
        /// <returns></returns>
        public static RequestClientInfo GetClientInfo(this HttpRequest request, string sessionId)
        {
            var httpRequest = request;

            // ClientIp comes from GetClientIP, so it may hold several comma-joined addresses;
            // cookies are stored as JSON text, and DNT is always 0.
            var clientInfo = new RequestClientInfo()
            {
                BrowserType = httpRequest.Browser.Type,
                BrowserMajorVersion = httpRequest.Browser.MajorVersion.ToString(),
                BrowserVersion = httpRequest.Browser.Version.ToString(),
                BrowserPlatform = httpRequest.Browser.Platform.ToString(),
                IsMobile = request.Browser.IsMobileDevice,
                BrowserId = request.Browser.Id,
                ClientIp = GetClientIP(request),
                Accept = httpRequest.AcceptTypes,
                AcceptEncoding = new string[] { httpRequest.ContentEncoding.ToString() },
                AcceptLanguage = httpRequest.UserLanguages,
                ContentLength = httpRequest.ContentLength,
                ContentType = httpRequest.ContentType,
                Cookies = httpRequest.Cookies.ToJson().ToString(),
                DNT = 0,
                URL = httpRequest.Url.ToString(),
                HostIP = httpRequest.UserHostAddress,
                Method = httpRequest.HttpMethod,
                UserAgent = httpRequest.UserAgent,
                Origin = httpRequest.RawUrl,
                Refer = httpRequest.UrlReferrer == null ? "" : httpRequest.UrlReferrer.ToString(),
                SessionId = sessionId,
                HostName = httpRequest.UserHostName
            };

            if (string.IsNullOrEmpty(clientInfo.Method))
            {
                // Used only when HttpMethod is empty.
                clientInfo.Method = request.ServerVariables["REQUEST_METHOD"].ToString();
            }

            return clientInfo;
        }

        /// <summary>
        /// 获取调用来源小程序Id
        /// </summary>
        /// <returns></returns>
        public static string GetWechatAppId(this HttpRequest request)
        {
            string appid = "";
            if (request.UrlReferrer != null)
            {
                // The referrer is lower-cased before parsing, so the returned id is lower-case; ""
                // is returned when there is no referrer or the prefix does not match.
                var uri = request.UrlReferrer.ToString().ToLower();

                if (uri.StartsWith("https://servicewechat.com/"))
                {
                    uri = uri.Remove(0, "https://servicewechat.com/".Length);

                    // Takes the text between the prefix and the next slash, e.g.
                    // ".../abc123/7/page-frame.html" gives "abc123".
                    appid = uri.Substring(0, uri.IndexOf("/"));
                }
            }

            return appid;
        }

        /// <summary>
        /// 是否是AJAX请求
        /// </summary> 
        public static bool IsAjaxRequest(this HttpRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // The request indexer searches the query string, form, cookies and server variables;
            // the header is checked as well. Both compare the value without regard to case.
            return (request["X-Requested-With"] != null && request["X-Requested-With"].ToLower() == "XMLHttpRequest".ToLower())

                 || (request.Headers != null && request.Headers["X-Requested-With"] != null
                 && request.Headers["X-Requested-With"].ToLower() == "XMLHttpRequest".ToLower());

        }
        #endregion
    }
}
