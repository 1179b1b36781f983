/*
 * Provides abstract base controllers that set up a per-request terminal and offer two built-in
 * endpoints: a server-time check and a self-description of the controller's API methods. The
 * description path runs from GetDes to GetApisGescription to GetApiDescListByRef. That last method
 * reflects over the concrete controller's public methods and their service, HTTP-method, route and
 * argument attributes. It caches the resulting ApiDescription array under a key built from request
 * scheme, host and controller type GUID. GetApisGescription then flattens each non-WebSocket
 * description into a JsonObject, adding a per-API access token and a query-string URL template.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Net.Http.Headers;
using Torlador.Melbetro.Core.Extensions;
using Torlador.Melbetro.Exception;
using Torlador.Melbetro.Hook;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Cache;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JsonObject = Torlador.Melbetro.Core.JsonObject;
using IService = Torlador.Melbetro.Core.IService;
namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// Api基类
    /// 1、可以重写Initial方法进行额外的初始化操作。
    /// 2、可以重载一些基本方法，实现一些特殊功能。(AccessToken的值自动生成，请求参数和响应结果的加密解密)
    /// </summary>
    public abstract class Controller : Controller<IRequestTerminal>
    {
        /// <summary>
        /// 初始化Terminal
        /// </summary>
        protected override async Task<IRequestTerminal> InitialTerminalAsync(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            // The terminal is built only while Terminal is unset, so repeated calls on the same
            // controller return the same object without rereading client info, data owner or
            // language.
            if (Terminal == null)
            {
                var c = GetClientInfo();
                var d = DataOwner;
                var l = await GetLangAsync();
                Terminal = new RequestTerminal(c, d, l);
            }
            return Terminal;
        }
    }

    /// <summary>
    /// 【泛型】Api基类
    /// 1、可以重写Initial方法进行额外的初始化操作。
    /// 2、可以重载一些基本方法，实现一些特殊功能。(AccessToken的值自动生成，请求参数的解密)
    /// </summary>
    public abstract class Controller<TTerminal> : BaseController, IApiController where TTerminal : IRequestTerminal
    {
        /// <summary>
        /// 请求终结点
        /// </summary>
        protected virtual TTerminal Terminal { get; set; }

        /// <summary>
        /// 初始化Terminal
        /// </summary>
        protected abstract Task<TTerminal> InitialTerminalAsync(IApiService apiService, bool checkToken, bool checkAuthorization);

        ///二次初始化，Controller内部调用，处理终结点Io等初始化
        internal override async Task InitialAsync(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            try
            {
                var t = await InitialTerminalAsync(apiService, checkToken, checkAuthorization);
                // The override may already have assigned Terminal itself, as Controller does; the
                // returned value is stored only when it has not, so an override's own assignment
                // is never replaced.
                if(Terminal == null)
                {
                    Terminal = t;
                }
            }
            catch (System.Exception e)
            {
                // Any exception from terminal setup is written to the console with a millisecond
                // timestamp and swallowed, so InitialAsync completes normally and Terminal keeps
                // whatever value it had before the failure.
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff") + " - 【初始化Terminal异常】- " + e.ToString());
            }
        }

        /// <summary>
        /// 获取当前时间(以此判断网站是否正常工作)
        /// </summary>
        /// <returns></returns>
        [HttpGetService("index", ApiLogStatus.Disable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck, PermissionCheckType.NotCheck)]
        public virtual object Index()
        {
            // Returns local server time with six fractional-second digits; the attribute disables
            // logging and every token, authorization and permission check, so the call needs no
            // credentials.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffffff");
        }

        /// <summary>
        /// 获取描述信息
        /// </summary>
        /// <returns></returns>
        [HttpGetService("获取描述信息,不包含WebSocket接口", ApiLogStatus.Disable, TokenCheckType.NotCheck, AuthorizationCheckType.CheckAll, PermissionCheckType.NotCheck)]
        public virtual object GetDes(string browserId, string accessToken)
        {
            return GetApisGescription(accessToken, GetClientId(), GetClientIp());
        }

        /// <summary>
        /// 获取API描述信息
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="clientIp"></param>
        /// <returns></returns>
        protected virtual JsonObject[] GetApisGescription(string accessToken, string clientId, string clientIp)
        {
            // The token service is resolved once, then queried per API with that API's full URL
            // plus the caller's client id and IP, so each listed endpoint carries its own token
            // value.
            var accessTokenService = GetService<IAccessTokenService>();
            // Reflection runs over the concrete controller type, not Controller<TTerminal>, so
            // subclass endpoints and the inherited Index and GetDes are all listed.
            ApiDescription[] apiDescList = GetApiDescListByRef(this.GetType());
            List<JsonObject> data = new List<JsonObject>();
            foreach (var api in apiDescList)
            {
                if (api.IsWebSocket == false)
                {
                    var value = accessTokenService.GetAccessTokenValue(api.Url, clientId, clientIp);
                    JsonObject item = new JsonObject();
                    item.Add("Name", api.Name);
                    item.Add("Template", api.Template);
                    item.Add("Order", api.Order);
                    item.Add("Level", api.AccessLevel.ToString());
                    item.Add("Description", api.Description);
                    item.Add("MethodName", api.MethodName);
                    item.Add("Method", api.Method);
                    item.Add("ContentType", api.ContentType);
                    item.Add("LogEnable", api.LogStatus == ApiLogStatus.Enable);
                    item.Add("CheckToken", (api.CheckToken));
                    item.Add("CheckAuthorization", (api.CheckAuthorization.ToString()));
                    // A token is shown only when CheckApi is among the authorization flags; an
                    // empty or null service value is then replaced by Guid.Empty's string form,
                    // and without the flag the field is an empty string.
                    item.Add("AccessToken", (api.CheckAuthorization & AuthorizationCheckType.CheckApi) == AuthorizationCheckType.CheckApi ? (string.IsNullOrEmpty(value) ? Guid.Empty.ToString() : value) : "");
                    item.Add("CheckPermission", (api.CheckPermission));
                    item.Add("IsAsync", api.IsAsync);
                    // Encryption settings are null when the method had no encrypt attribute, and
                    // are then reported as an empty string.
                    item.Add("RequestEncrypted", api.RequestEncrypted == null ? "" : api.RequestEncrypted.ToString(true));
                    item.Add("ResponeEncrypted", api.ResponeEncrypted == null ? "" : api.ResponeEncrypted.ToString(true));
                    string pramStr = "";
                    List<JsonObject> pramList = new List<JsonObject>();
                    // Every argument rule is listed, but only those with ValueFrom FromQuery add
                    // to the URL template; TestValue is emitted empty for each one.
                    foreach (var pram in api.PramaRuleList)
                    {
                        JsonObject pramItem = new JsonObject();
                        pramItem.Add("Name",pram.ArgumentName);
                        pramItem.Add("NameCn",pram.ArgumentNameCN);
                        pramItem.Add("HasDeclared",pram.HasDeclared);
                        pramItem.Add("NotEmpty",pram.NotEmpty);
                        pramItem.Add("ValueFrom",pram.ValueFrom);
                        pramItem.Add("ValueType",pram.ValueType.ToString());
                        pramItem.Add("TargetType",pram.TargetTypeName);
                        pramItem.Add("Max",pram.Max);
                        pramItem.Add("Min",pram.Min);
                        pramItem.Add("RegularExpress",pram.RegularExpress);
                        pramItem.Add("TestValue", "");
                        pramList.Add(pramItem);
                        if (pram.ValueFrom == "FromQuery")
                        {
                            // The first query argument gets '?', later ones '&', and the tripled
                            // braces emit a literal placeholder: arguments page and size give
                            // ?page={page}&size={size}.
                            pramStr += $"{(string.IsNullOrEmpty(pramStr) ? "?" : "&")}{pram.ArgumentName}={{{pram.ArgumentName}}}";
                        }
                    }
                    item.Add("Pramas", pramList);
                    // The query template follows any route placeholders already in api.Url, e.g. a
                    // URL ending in detail/{id} becomes detail/{id}?lang={lang}.
                    item.Add("Url", api.Url + pramStr);
                    data.Add(item);
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// 获取控制器和方法的描述列表
        /// </summary>
        /// <returns></returns>
        private ApiDescription[] GetApiDescListByRef(Type controllerType)
        {
            // A null type, or one whose interfaces include none named like IApiController's full
            // name, yields an empty array rather than an exception.
            if (controllerType == null ||
                controllerType.GetInterface(typeof(IApiController).FullName) == null)
            {
                return new ApiDescription[0];
            }
            var rc = controllerType.GetCustomAttribute<RouteAttribute>();
            ApiDescription[] arrayApi = null;
            // Scheme and host, read with the X-Scheme and X-Host names passed to the request
            // extensions, go into both the cache key and every built URL, so one controller
            // reached through different hosts is cached separately.
            var host = HttpContext.Request.GetHost("X-Host");
            var scheme = HttpContext.Request.GetScheme("X-Scheme");
            var cacheKey = scheme + "_" + host + "_" + controllerType.GUID.ToString();
            LogDebug(MetaCodes.Debug_WatchValue, "key", cacheKey);
            LogDebug(MetaCodes.Debug_WatchValue, "Origin", HttpContext.Request.GetHeaderValue("Origin"));
            // If the entry is absent or reads back as null, the descriptions are rebuilt by
            // reflection and stored again under the same key.
            if (WebApplication.ContainsDataInCache(WebApplication.Instance.ApiDescriptionCacheChannelName, cacheKey))
            {
                arrayApi = WebApplication.GetDataFromCache<ApiDescription[]>(WebApplication.Instance.ApiDescriptionCacheChannelName, cacheKey, false);
            }
            if (arrayApi == null)
            {
                List<ApiDescription> apiDescriptionList = new List<ApiDescription>();
                MethodInfo[] methodList = controllerType.GetMethods(BindingFlags.Public | BindingFlags.Instance);
                var cr = controllerType.GetCustomAttribute<ControllerRouteAttribute>();
                var ct = controllerType.GetCustomAttribute<ControllerApiAccessLevelAttribute>();
                if (cr == null)
                {
                    // Without ControllerRouteAttribute the whole call fails, naming the
                    // controller's full type; RouteAttribute is read separately for the URL
                    // template.
                    throw new System.Exception($"{this.GetType().FullName}控制类未设置{nameof(ControllerRouteAttribute)}特性");
                }
                // Without ControllerApiAccessLevelAttribute every API of the controller is
                // described as Public.
                var accessLevel = (ct == null ? new ControllerApiAccessLevelAttribute(ApiAccessLevel.Public) : ct).AccessLevel;
                foreach (var method in methodList)
                {
                    if (method.IsSpecialName)
                    {
                        continue;
                    }
                    // Only methods declared on the controller, its base or the base's base are
                    // described; for a class deriving from Controller this reaches
                    // Controller<IRequestTerminal>, which declares Index and GetDes, while methods
                    // declared higher up are ignored.
                    if (method.DeclaringType == controllerType || method.DeclaringType == controllerType.BaseType || method.DeclaringType == controllerType.BaseType.BaseType)
                    {
                        var actions = method.GetCustomAttributes<ApiServiceAttribute>();
                        // Methods without ApiServiceAttribute are not described; if several are
                        // present, only the first one reflection returns supplies the settings.
                        if (actions.Count() > 0)
                        {
                            var action = actions.FirstOrDefault();
                            #region
                            var description = action.Description;
                            TokenCheckType tokenCheckType = action.CheckToken;
                            AuthorizationCheckType authorizationCheckType = action.CheckAuthorization;
                            ApiLogStatus status = action.LogStatus;
                            PermissionCheckType permissionCheckType = action.CheckPermission;
                            // Only a return type of exactly Task counts as async; Task<T> gives
                            // false.
                            bool isAsync = method.ReturnType == typeof(System.Threading.Tasks.Task); ;
                            bool isBlock = action.IsBlock;
                            string blockMsg = action.BlockMsg;
                            bool isWebSocket = action.IsWebSocket;
                            #endregion
                            var requestEncrypted = method.GetCustomAttribute<RequestEncryptAttribute>();
                            var responeEncrypted = method.GetCustomAttribute<ResponeEncryptAttribute>();
                            string contentType = "multipart/form-data";
                            List<IArgumentRule> ruleAttributes = new List<IArgumentRule>();
                            try
                            {
                                // Reading method-level rule attributes may throw; the failure is
                                // submitted as W1005 with controller and method names, and the
                                // method is still described using the rules gathered from its
                                // parameters.
                                ruleAttributes.AddRange(method.GetCustomAttributes<ArgumentRuleAttribute>());
                            }
                            catch (System.Exception ee)
                            {
                                (new ExceptionHook<MetaCodes>(MetaCodes.W1005, controllerType.Name, method.Name, ee.Message)).Submit();
                            }
                            var paramList = method.GetParameters();
                            for (int i = 0; i < paramList.Length; i++)
                            {
                                var pi = paramList[i];
                                // Parameters whose types implement IService or IFormFile, and
                                // those marked FromServices below, get no argument rule and do not
                                // appear in the description.
                                if (pi.ParameterType.GetInterface(typeof(IService).FullName) != null || pi.ParameterType.GetInterface(typeof(IFormFile).FullName) != null)
                                {
                                    continue;
                                }
                                var os = pi.GetCustomAttributes().ToArray();
                                if (os.Where(p => p is FromServicesAttribute).FirstOrDefault() != null)
                                {
                                    continue;
                                }
                                var arg = (ArgumentAttribute)os.Where(p => p is ArgumentAttribute).FirstOrDefault();
                                if (arg != null)
                                {
                                    // The attribute is renamed to the parameter's own name so the
                                    // case-insensitive lookups below find it and fill in its
                                    // ValueFrom.
                                    arg.ArgumentName = pi.Name;
                                    ruleAttributes.Add(arg);
                                }
                                // The binding checks run in a fixed order and each match
                                // overwrites the last, so a parameter marked both FromQuery and
                                // FromHeader ends up FromHeader; with none, valueFrom stays empty.
                                string valueFrom = "";
                                if (os.Where(p => p is FromBodyAttribute).FirstOrDefault() != null)
                                {
                                    valueFrom = "FromBody";
                                }
                                if (os.Where(p => p is FromFormAttribute).FirstOrDefault() != null)
                                {
                                    valueFrom = "FromForm";
                                }
                                if (os.Where(p => p is FromQueryAttribute).FirstOrDefault() != null)
                                {
                                    valueFrom = "FromQuery";
                                }
                                if (os.Where(p => p is FromRouteAttribute).FirstOrDefault() != null)
                                {
                                    valueFrom = "FromRoute";
                                }
                                if (os.Where(p => p is FromHeaderAttribute).FirstOrDefault() != null)
                                {
                                    valueFrom = "FromHeader";
                                }
                                // 复杂类型
                                if (!pi.ParameterType.IsValueType && !pi.ParameterType.IsAbstract && !pi.ParameterType.IsAbstract && pi.ParameterType != typeof(string))
                                {
                                    var properties = pi.ParameterType.GetProperties();
                                    for (int ii = 0; ii < properties.Length; ii++)
                                    {
                                        var pii = properties[ii];
                                        if (pii.CanWrite)
                                        {
                                            // Names compare case-insensitively, so an existing
                                            // rule called name covers property Name and is updated
                                            // in place instead of duplicated.
                                            var exArg = ruleAttributes.Where(o => o.ArgumentName.ToLower() == pii.Name.ToLower()).FirstOrDefault();
                                            if (exArg == null)
                                            {
                                                ruleAttributes.Add(new ArgumentAttribute(pii.Name, pii.PropertyType, false) { ArgumentName = pii.Name, ValueFrom = valueFrom, HasDeclared = true });
                                            }
                                            else
                                            {
                                                exArg.ValueFrom = valueFrom; exArg.HasDeclared = true;
                                            }

                                        }
                                    }
                                }
                                // 基础类型
                                else if (!string.IsNullOrEmpty(valueFrom))
                                {
                                    // A simple parameter with an explicit binding attribute gets
                                    // that source, reusing any same-named rule regardless of case.
                                    var exArg = ruleAttributes.Where(p => p.ArgumentName.ToLower() == pi.Name.ToLower()).FirstOrDefault();
                                    if (exArg == null)
                                    {
                                        ruleAttributes.Add(new ArgumentAttribute(pi.Name, pi.ParameterType, false) { ArgumentName = pi.Name, ValueFrom = valueFrom, HasDeclared = true });
                                    }
                                    else
                                    {
                                        exArg.ValueFrom = valueFrom; exArg.HasDeclared = true;
                                    }

                                }
                                else if (!string.IsNullOrEmpty(action.Template) && action.Template.ToLower().Contains("{" + pi.Name.ToLower() + "}"))
                                {
                                    // With no binding attribute, a parameter named in braces in
                                    // the action template becomes FromRoute: template detail/{id}
                                    // matches parameter Id since both are lowercased, while a
                                    // constrained {id:int} does not match and falls through to
                                    // FromQuery.
                                    var exArg = ruleAttributes.Where(p => p.ArgumentName.ToLower() == pi.Name.ToLower()).FirstOrDefault();
                                    if (exArg == null)
                                    {
                                        ruleAttributes.Add(new ArgumentAttribute(pi.Name, pi.ParameterType, false) { ArgumentName = pi.Name, ValueFrom = "FromRoute", HasDeclared = true });
                                    }
                                    else
                                    {
                                        exArg.ValueFrom = "FromRoute"; exArg.HasDeclared = true;
                                    }
                                }
                                else
                                {
                                    // Remaining simple parameters default to FromQuery, which
                                    // GetApisGescription later turns into the URL query template.
                                    var exArg = ruleAttributes.Where(p => p.ArgumentName.ToLower() == pi.Name.ToLower()).FirstOrDefault();
                                    if (exArg == null)
                                    {
                                        ruleAttributes.Add(new ArgumentAttribute(pi.Name, pi.ParameterType, false) { ArgumentName = pi.Name, ValueFrom = "FromQuery", HasDeclared = true });
                                    }
                                    else
                                    {
                                        exArg.ValueFrom = "FromQuery"; exArg.HasDeclared = true;
                                    }
                                }

                            }
                            var meths = method.GetCustomAttributes<HttpMethodAttribute>();
                            // With several HTTP method attributes the HttpPostServiceAttribute one
                            // is chosen, else the only one; the first of its HttpMethods becomes
                            // the reported method.
                            var meth = meths.Count() > 1 ? meths.OfType<HttpPostServiceAttribute>().First() : meths.First();
                            string httpMethod = meth.HttpMethods.First();
                            string baseUrl = HttpContext.Request.GetScheme("X-Scheme") + "://" + host;
                            string controllerPath = (rc.Template ?? "").ToLower();
                            string actionPath = controllerPath + "/" + (meth.Template ?? "").ToLower();
                            // Both templates are lowercased before token replacement; [controller]
                            // becomes the lowercased class name with controller removed and
                            // [action] the method name in its own case, so api/[controller] on
                            // OrderController with template list gives api/order/list.
                            actionPath = actionPath.Replace("[controller]", controllerType.Name.ToLower().Replace("controller", "")).Replace("[action]", method.Name);
                            var fullUrl = baseUrl.Trim('/') + "/" + actionPath.Trim('/');
                            // GatewayPath drops every braced placeholder, trims slashes and turns
                            // the rest into dots, so api/order/detail/{id} becomes
                            // api.order.detail; Group replaces [controller] with the current
                            // request's Controller route value and removes [action], so
                            // api/[controller] with route value Order becomes api.Order.
                            var apiDesc = new ApiDescription
                            {
                                ControllerTypeName = controllerType.FullName,
                                DeclaringTypeName = method.DeclaringType.FullName,
                                MethodName = method.Name,
                                AccessLevel = accessLevel,
                                Url = fullUrl,
                                GatewayPath = Regex.Replace(actionPath, @"\{[^}]+\}", "").Trim('/').Replace('/', '.').ToLower(),
                                Method = httpMethod,
                                Description = description,
                                Group = controllerPath.Replace("[controller]", Request.RouteValues["Controller"].ToString()).Replace("[action]", "").Replace("/", ".").Trim('.'),
                                Template = meth.Template ?? "",
                                IsWebSocket = isWebSocket,
                                Order = meth.Order,
                                ContentType = contentType,
                                CheckAuthorization = authorizationCheckType,
                                CheckToken = tokenCheckType,
                                CheckPermission = permissionCheckType,
                                IsBlock = isBlock,
                                BlockMsg = blockMsg,
                                IsAsync = isAsync,
                                LogStatus = status,
                                RequestEncrypted = requestEncrypted == null ? null : requestEncrypted.ToJson(),
                                ResponeEncrypted = responeEncrypted == null ? null : responeEncrypted.ToJson(),
                                PramaRuleList = ruleAttributes.ToArray()
                            };
                            apiDescriptionList.Add(apiDesc);
                        }
                    }
                }
                arrayApi = apiDescriptionList.ToArray();
                // The built array is stored under the scheme, host and type GUID key, so later
                // requests with the same key reuse it instead of reflecting again.
                WebApplication.PutDataToCache(WebApplication.Instance.ApiDescriptionCacheChannelName, cacheKey, arrayApi, "");
            }
            return arrayApi;
        }
    }
}
