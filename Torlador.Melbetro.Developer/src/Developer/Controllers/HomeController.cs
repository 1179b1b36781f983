/*
 * Serves the framework's general endpoints: a heartbeat, a status page, single sign-on routing,
 * API gateway lookups, RSA key exchange and image captchas. SSOLogin and Route form a pair.
 * GetRouteUrl packs the caller's token, authorization and return URL into an AES-encrypted, Base64
 * state, and Route later decodes that state with the same configured key. GetKeyInfo, GetKey and
 * UploadKey cover the key exchange through IApiRsaKeyPairService, keyed by the referrer host and
 * browserId. GetKeyInfo reports which keys exist, GetKey hands out a stored public key, and
 * UploadKey stores the client's own public key.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Developer.Core;
using Torlador.Melbetro.Developer.Models;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.Developer.Controllers
{
    /// <summary>
    /// 首页控制器
    /// </summary>
    [ControllerApiUsingType(ApiUsingType.WebApi)]
    [ControllerApiAccessScope(ApiAccessScope.Internal)]
    [ControllerApiAccessLevel(ApiAccessLevel.Member)]
    [ControllerRoute("/", "", "[Action]", "系统通用")]
    public sealed class HomeController : BaseController
    {
        /// <summary>
        /// Every database query in this controller, such as GetObject and GetDBOperator, runs
        /// against the session from the global config.
        /// </summary>
        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        /// <summary>
        /// 默认接口，网关心跳
        /// </summary>
        /// <returns></returns>
        [HttpGetService("网关心跳", ApiLogStatus.Enable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck)]
        public object Index()
        {
            // The begin timestamp is read from HttpContext.Items under "request_timing_begin", so
            // the code that stores that value must run earlier in the request.
            object time = 0L;
            HttpContext.Items.TryGetValue("request_timing_begin", out time);
            JsonObject result = HttpContext.Request.GetRequestData();
            // The elapsed time is now minus the begin timestamp, both in ToLongTimeStamp units; a
            // begin of 1000 read at 1250 gives request_timing 250.
            result.Add("request_timing", DateTime.Now.ToLongTimeStamp() - (long)time);
            return result;
        }

        /// <summary>
        /// test
        /// </summary>
        /// <returns></returns>
        [HttpGetService("test")]
        public object TestIndex()
        {
            var sessionCacheService = ServicesContainer.GetService<ISessionCacheService>();
            // Returns a snapshot of the application's title, login URL, status, start and end
            // times and the license fields, with no other processing.
            return new
            {
                WebApplication.Instance.SysTitle,
                WebApplication.Instance.LoginUrl,
                WebApplication.Instance.Status,
                WebApplication.Instance.StartTime,
                WebApplication.Instance.EndTime,
                ServicesContainer.ExpireAt,
                ServicesContainer.RegistMessage
            };
        }

        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
        [HttpGetService("首页", ApiLogStatus.Enable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck)]
        public object Startup()
        {
            // A local `url` query value turns the page into a redirect; non-local URLs are ignored
            // and the status page is rendered instead.
            string url = base.HttpContext.Request.Query["url"];
            if (!string.IsNullOrEmpty(url) && base.Url.IsLocalUrl(url))
            {
                return base.Redirect(url);
            }

            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.Append("<html>");
            result.Append("<head>");
            result.Append($"<title>{WebApplication.Instance.SysTitle}</title>");
            result.Append("</head>");
            result.Append("<body style=\"background-color:#0b4f26de;\">");
            result.Append("<script type=\"text/javascript\" language=\"javascript\">");
            // The reload delay is 15*60*60*1000 = 54,000,000 ms, so an open page refreshes itself
            // every 15 hours.
            result.Append("setTimeout(function(){window.location.href = window.location.href; },15*60*60*1000);");
            result.Append("</script>");
            // The trace identifier and the current timestamp on the page let a viewer match one
            // render to server logs.
            result.Append($"<span style=\"position:absolute;right:10px;\">{HttpContext.TraceIdentifier} - {DateTime.Now.ToLongTimeStamp().ToString()}</span>");
            result.Append($"<div style = \"display:block;width:100%;height:auto; top:0px;left:0px;right:0px;bottom:0px; \">");
            result.Append("<span style=\"display:inline-block;color:#d01919;position:absolute;top:80px;left:350px; \">技术发展的初衷是让人类变得更好，而不是为了超越和淘汰人类；技术进步的同时人类也在进步。</span>");
            result.Append("<img style=\"position:relative;left:10%;\" width=\"160px\" height=\"160px\" src=\"http://www.obroren.cn/resources/svg/torlador_red.svg\">");
            result.Append($"<h1 style = \"text-align:center;\"><i> Torlador <span style = \"color:red\">{WebApplication.Instance.SysTitle} </span> System </i> </h1>");
            result.Append($"<h2 style = \"text-align:center;margin-top:-25px; margin-left:250px;\"><span style = \"text-align:center;opacity:0.5;font-size:50%;\"> All services are<span style= \"color:red\" > running...</span ></span ></h2>");
            result.Append($"<br>");
            result.Append($"<br>");
            result.Append($"<div style= \"text-align:left;font-size:100%;color:white;width:70%;margin:auto;\">");

            // In development the page lists every registered cache channel with its provider's
            // full type name; in other environments it shows static framework text instead.
            if (WebApplication.Instance.IsDevelopment())
            {
                result.Append("<div style= \"width:100%;text-align:left;\">CACHE CHANNEL LIST:</div>");
                result.Append($"<ol style= \"width:100%;list-style-type: decimal;\">");
                foreach (var channel in GetService<ICacheChannelHubService>().GetAllChannels())
                {
                    result.Append($"<li style= \"width:100%;text-align:left;\">{channel.ChannelName}:<span style=\"color:grey;font-size:90%;\">{channel.CacheProvider.GetType().FullName}</span> </li>");
                }
                result.Append("</ol>");
                result.Append($"</div>");
            }
            else
            {
                result.Append("<div style= \"line-height:40px;width:100%;text-align:left;\">RSD框架(Rapid Software Development Framework)介绍:</div>");
                result.Append($"<span style= \"line-height:40px;width:100%;text-align:left;\">在这个框架横行的时代，我们“重复造轮子”不为别的，纯粹的为了追求更好，RSD框架以<span style= \"color:red;font-size:120%;\">追求极致的简单与高效</span>为目标。</span>");
                result.Append($"<br>");
                result.Append($"<span style= \"line-height:35px;width:100%;text-align:left;\">随着技术的发展，框架也在同步不断升级。框架主要迭代进程如下：</span>");
                result.Append($"<ol style= \"width:100%;list-style-type: decimal;\">");
                result.Append($"<li style= \"line-height:35px;width:100%;text-align:left;\">第一代框架(2012年)<br>【Melbetro】基础能力，以解决数据生产与管理为目标，包含：内核组件，ORM组件（支持CURD, AOP ,Cache），MVC组件(支持API, AOP,Cache,Authorization,Log,Timing)，异常组件，日志组件，系统管理组件，账户管理组件，测试组件，DevOps组件，SAAS组件，数据库访问组件集合。</li>");
                result.Append($"<li style= \"line-height:35px;width:100%;text-align:left;\">第二代框架(2018年)<br>【Tong】高级能力，以解决业务并发和协同为目标，包括：消息通讯组件（http,websocket,tcp）,订阅发布组件，定时任务组件，网络爬虫，工作流引擎，邮件代收代发。</li>");
                result.Append($"<li style= \"line-height:35px;width:100%;text-align:left;\">第三代框架(2022年)<br>【Holyway】AI能力，以建立数字运营能力和打造数字资产为目标；数据挖掘，数字资产确权，AI分析能力；构建平台AI Coding能力，赋能企业持续成长的数字生产与运营能力，提前布局Web3.0时代。</li>");
                result.Append($"<li style= \"line-height:35px;width:100%;text-align:left;\">第四代框架(2025年)<br>【Noosphere】数字世界，一个全新的时代。</li>");
                result.Append($"</ol>");
                result.Append($"<br>");
                result.Append($"<span style= \"line-height:35px;width:100%;text-align:left;\">该框架已在Microsoft Net Core平台上进行了验证开发和实现；其他技术平台的实现，基于第三代框架技术，由AI进行实现和验证。</span>");
                result.Append($"</div>");
                result.Append($"<p style= \"position: absolute;right:10%;width:20%;line-height:40px;text-align:left;\"><span style=\"color:red\"><a href= \"http://www.peltarex.cn\"> 了解更多... </a></span> </p>");

            }

            #region ERRORS ...
            // Startup errors collected by WebApplication.Instance are listed only when there is at
            // least one.
            if (WebApplication.Instance.Errors.Length > 0)
            {
                result.Append("<br>");
                result.Append("<div style=\"width:100%;text-align:left;color:red;\">ERROR LIST:</div>");
                result.Append("<ol style=\"width:100%;list-style-type: decimal;\">");
                foreach (string error in WebApplication.Instance.Errors)
                {
                    result.Append($"<li><span style = \"text-align:center;font-size:70%;\">{error}</span></li>");

                }
                result.Append("</ol>");
                result.Append("</div>");
            }

            #endregion ERRORS.

            result.Append("<br>");
            // The login link is emitted only when a login URL is configured.
            if (!string.IsNullOrEmpty(WebApplication.Instance.LoginUrl))
            {
                result.Append($"<p style= \"position: absolute;right:10%;width:20%;line-height:40px;text-align:left;\"><span style=\"color:red\"><a href= \"{WebApplication.Instance.LoginUrl}\"> Login </a></span> </p>");
            }

            result.Append("<br>");
            // The license line shows ExpireAt, falling back to RegistMessage when ExpireAt is
            // empty.
            result.Append($"<p style= \"position: relative;left:15%;width:80%;line-height:40px;text-align:left;\">License Expire At:<span style=\"color:red;font-size:120%;\">{(string.IsNullOrEmpty(ServicesContainer.ExpireAt) ? ServicesContainer.RegistMessage : ServicesContainer.ExpireAt)}</span> </p>");
            result.Append("<br>");
            // The bracketed figure is EndTime minus StartTime, shown as the startup duration.
            result.Append($"<p style= \"position: relative;left:10%;width:80%;line-height:40px;text-align:right;\">Startup:<span style=\"color:grey;font-size:90%;\">{WebApplication.Instance.StartTime.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss fff")}</span><span style=\"color:red;font-size:70%;\">({WebApplication.Instance.EndTime - WebApplication.Instance.StartTime}ms)</span></p>");
            result.Append("<br>");

            result.Append("</div >");
            result.Append($"<h4 style= \"text-align:center;left:0px;right:0px; bottom:10px;\"><span style= \"color:red\"> Power </span> by <a target=\"_blank\" href=\"https://www.nuget.org/profiles/peltarex\">Torlador.Melbetro Framework</a> & Copyright<span style= \"color:red\"> &copy; </span >{DateTime.Now.Year.ToString()} Nanjing Tellevex Infomation Technology Co.,LTD. All copyright reserved </h4>");
            result.Append("</body>");
            result.Append("</html>");

            // The assembled markup is returned as a framework ViewResult, not through the MVC view
            // engine.
            return new Torlador.Melbetro.WebApi.ViewResult(result.ToString());
        }

        /// <summary>
        /// 单点登录
        /// </summary>
        /// <param name="returnUrl"></param>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        [HttpPostService("单点登录")]
        public object SSOLogin([FromForm] string returnUrl, [FromQuery] string browserId, [FromQuery] string accessToken)
        {
            // A missing returnUrl is rejected before any token is read, since the route state
            // needs a URL.
            if (string.IsNullOrEmpty(returnUrl))
            {
                return base.ErrorResult(Developer.Core.ResultCode.D302, nameof(returnUrl));
            }
            string sessionToken = GetSessionToken();
            string authorizationToken = GetRequestAuthorization();
            // The URL returned is this host's Route endpoint with an encrypted state; a client
            // follows it to have Route restore the token and authorization.
            return new { url = GetRouteUrl(sessionToken, authorizationToken, returnUrl) };
        }

        /// <summary>
        /// 路由(用于包路跳转）
        /// </summary>
        /// <param name="encryptService"></param>
        /// <param name="state"></param>
        /// <param name="returnType"></param>
        /// <param name="debug"></param>
        /// <returns></returns>
        [HttpGetService("路由(用于包路跳转）", ApiLogStatus.Enable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck)]
        public async Task<object> Route([Service] IEncryptService encryptService, [FromQuery] string state, [FromQuery] RouteReturnType returnType = RouteReturnType.Redirect, [FromQuery] bool debug = false)
        {
            // The route state key must be exactly 32 characters; any other length or an empty
            // setting fails here before any decryption is attempted.
            string routeStateKey = GetRouteStateKey();
            if (string.IsNullOrEmpty(routeStateKey) || routeStateKey.Length != 32)
            {
                // Errors use the same format the caller asked for: a JSON error result, or
                // otherwise an error view.
                if (returnType == RouteReturnType.Json)
                {
                    return base.ErrorResult(Developer.Core.ResultCode.RouteStateKeyError, this.GetType().FullName);
                }
                return await base.ViewResultAsync(Developer.Core.ResultCode.RouteStateKeyError, this.GetType().FullName);
            }

            string url = string.Empty;
            string token = string.Empty;
            string authorization = string.Empty;

            // Undoes GetRouteUrl in reverse: Base64 decode, then AES decrypt with the same route
            // state key.
            string sourceStateText = encryptService.DecodeBase64(state);
            string stateText = encryptService.AesDecrypt(sourceStateText, routeStateKey);
            // GetRouteUrl URL-encoded each value, so any '&' or '=' inside a value arrives escaped
            // and these splits only meet the separators. For example
            // "token=abc&authorization=&url=home" yields token "abc", an empty authorization and
            // url "home".
            string[] parts = stateText.Split(new char[] { '&' }, StringSplitOptions.None);
            foreach (string part in parts)
            {
                string[] items = part.Split(new char[] { '=' }, StringSplitOptions.None);
                // Pieces without '=' are skipped, and names other than token, authorization and
                // url are ignored.
                if (items.Length > 1)
                {
                    switch (items[0])
                    {
                        case "token":
                            token = System.Web.HttpUtility.UrlDecode(items[1]);
                            break;
                        case "authorization":
                            authorization = System.Web.HttpUtility.UrlDecode(items[1]);
                            break;
                        case "url":
                            url = System.Web.HttpUtility.UrlDecode(items[1]);
                            break;
                    }
                }
            }
            // Cookies are set only for non-empty values, so an empty authorization leaves any
            // existing cookie alone.
            if (!string.IsNullOrEmpty(token))
            {
                base.Response.Cookies.Append("token", token);
            }
            if (!string.IsNullOrEmpty(authorization))
            {
                base.Response.Cookies.Append("authorization", authorization);
            }

            // The redirect mode returns a small page that copies the values into the browser's
            // sessionStorage, then replaces the location with the URL relative to the current
            // path.
            if (returnType == RouteReturnType.Redirect)
            {
                string html = "<html><head>";
                // With debug set, the page also shows the decoded values and document.cookie in
                // alerts before continuing.
                if (debug)
                {
                    html += $"<script>alert(\"token={token};authorization={authorization};url={url}\");</script>";
                    html += $"<script>alert(document.cookie);</script>";
                }
                html += "<script>";
                html += "var session = window.sessionStorage;";
                if (!string.IsNullOrEmpty(token))
                {
                    html += "session.setItem(\"token\",\"" + token + "\");";
                }
                if (!string.IsNullOrEmpty(authorization))
                {
                    html += "session.setItem(\"authorization\", \"" + authorization + "\");";
                }
                html += "</script>";
                // With no url in the state the page only stores the values and stays put.
                if (!string.IsNullOrEmpty(url))
                {
                    html += "<script> self.location.replace(\"./" + url + "\");</script>";
                }
                html += "</head><body></body></html>";

                return new Torlador.Melbetro.WebApi.ViewResult(html);
            }
            // In JSON mode the caller gets the same relative target, "./home" for url "home", or
            // an empty string when no url was given.
            return new SuccessResult(new { url = string.IsNullOrEmpty(url) ? "" : "./" + url }, "操作成功", 0);
        }

        /// <summary>
        /// 获取API调用网关信息
        /// 【请求示例】 http://203.0.113.10:9480/developerApi/apiGateway?key=loginApiSessionTokenAutoUpdate
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="accessToken">访问令牌</param>
        /// <returns></returns>
        [HttpGetService("获取API调用网关信息", ApiLogStatus.Enable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck)]
        public object APIGateway(string key, [FromQuery] string accessToken)
        {
            // The gateway key is matched against the API's Name; an unknown key gets a KEY_INVALID
            // result object rather than an exception.
            var api = GetObject<Api>(p => p.Name == key);
            if (api == null)
            {
                return new { ResultCode = Developer.Core.ResultCode.KEY_INVALID, ResultMessage = "无访问权限(KEY_INVALID)." };
            }
            var service = GetService<IApiAccessTokenService>();
            // An existing access token is looked up by API URL, client id and client IP, so
            // repeated calls from the same client reuse it.
            AccessToken clientInfo = service.GetAccessToken(api.Url, this.GetClientId(), this.GetClientIp());
            if (clientInfo == null)
            {
                // If none exists, a new token is issued for that URL and client, expiring three
                // days from now, and carrying the caller's accessToken.
                clientInfo = service.NewAccessToken(api.Url, this.GetClientId(), this.GetClientIp(), DateTime.Now.AddDays(3).ToLongTimeStamp(), accessToken, 0);
            }
            return new
            {
                url = api.Url,
                method = api.Method,
                arguments = api.Arguments,
                createTime = api.CreateTime.ToLongTimeStamp(),
                isAbandoned = api.IsAbandoned,
                token = clientInfo.TokenValue,
                expireAt = clientInfo.ExpireAt
            };
        }

        /// <summary>
        /// 获取客户端请求密钥和服务端响应密钥
        /// </summary>
        /// <param name="safe">兼容客户端要求</param>
        /// <param name="browserId"></param>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        [HttpGetService("获取客户端请求密钥和服务端响应密钥", ApiLogStatus.Enable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck)]
        public object GetKeyInfo([FromQuery] bool? safe, [FromQuery] string browserId, [FromQuery] string accessToken)
        {
            // The referrer host is the identity under which key pairs are looked up and saved.
            string requestHost = HttpRequestExtensions.GetUrlReferrerHost(Request);

            // Each kind of key info is built only when at least one API has a non-empty
            // RequestEncrypted or ResponeEncrypted value; otherwise that field is null.
            bool hasRequestKey = base.GetDBOperator<Api>().Count().Where(p => p.RequestEncrypted != null && p.RequestEncrypted != "").Execute<int>() > 0;
            bool hasResponeKey = base.GetDBOperator<Api>().Count().Where(p => p.ResponeEncrypted != null && p.ResponeEncrypted != "").Execute<int>() > 0;

            return new
            {
                requestEncryptKeyInfo = hasRequestKey ? GetRequestKeyInfo(requestHost, browserId, safe.HasValue && safe.Value) : null,
                responeEncryptKeyInfo = hasResponeKey ? GetResponeKeyInfo(requestHost, browserId, safe.HasValue && safe.Value) : null
            };
        }
        private KeyInfo GetRequestKeyInfo(string requestHostAddress, string browserId, bool safe)
        {
            // The request key is tied to the referrer host, so a request without one fails with
            // ArgumentNullException instead of returning an empty KeyInfo.
            if (string.IsNullOrEmpty(requestHostAddress))
            {
                throw new ArgumentNullException(nameof(requestHostAddress));
            }
            IApiRsaKeyPairService service = GetService<IApiRsaKeyPairService>();
            // A pair already bound to this host and browser is preferred; otherwise GetRsaKeyPair
            // is asked for one by host alone, in the format chosen by `safe`.
            IApiRsaKeyPair obj = service.GetRsaKeyPairByHostKey(requestHostAddress, browserId, ApiRsaKeyUsageType.RequestEncrypt);
            if (obj == null)
            {
                obj = service.GetRsaKeyPair(requestHostAddress, ApiRsaKeyUsageType.RequestEncrypt, safe ? PrivateKeyFormat.PKCS8 : PrivateKeyFormat.Xml);
            }

            if (obj != null)
            {
                // The returned info names the endpoint that serves the key as the system code plus
                // ".GetKey".
                return KeyInfo.HasRequestPublicKey(obj.Key, obj.PublicKeyFormat.ToString(), obj.ExpireAt, WebApplication.Instance.SysCode + ".GetKey");
            }
            return KeyInfo.NoRequestPublicKey();
        }
        /// <summary>
        /// Unlike the request side, no pair is created here; only one the client uploaded earlier
        /// through UploadKey for this host and browser can be found.
        /// </summary>
        private KeyInfo GetResponeKeyInfo(string requestHostAddress, string browserId, bool safe)
        {
            IApiRsaKeyPairService service = GetService<IApiRsaKeyPairService>();
            IApiRsaKeyPair obj = service.GetRsaKeyPairByHostKey(requestHostAddress, browserId, ApiRsaKeyUsageType.ResponseEncrypt);
            // Without a pair the info carries an empty key, the format implied by `safe` and an
            // expiry of 0, and names the system code plus ".UploadKey" as the next step.
            return KeyInfo.HasResponePublicKey(obj == null ? "" : obj.Key, obj == null ? (safe ? PrivateKeyFormat.PKCS8 : PrivateKeyFormat.Xml).ToString() : obj.PublicKeyFormat.ToString(), obj == null ? 0 : obj.ExpireAt, WebApplication.Instance.SysCode + ".UploadKey");
        }

        /// <summary>
        /// 获取平台公共密钥
        /// </summary>
        /// <param name="key"></param>
        /// <param name="browserId"></param>
        /// <returns></returns>
        [ArgumentRule("browserId", "浏览器ID", 20, 100)]
        [ResponeCache(30)]
        [HttpGetService("{key}", "获取平台公共密钥", ApiLogStatus.Enable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck)]
        public object GetKey([FromRoute] string key, [FromQuery] string browserId, [FromQuery] string accessToken)
        {
            string ip = this.HttpContext.Request.GetClientIp();
            IApiRsaKeyPairService service = GetService<IApiRsaKeyPairService>();
            // The route key selects a stored key pair; an unknown key yields an empty string
            // rather than an error.
            IApiRsaKeyPair obj = service.GetRsaKeyPairByKey(key);
            if (obj != null)
            {
                // The public key goes back in the encrypted form produced for this browserId.
                return service.GetEncryptedPublicKey(browserId, obj);
            }
            return "";
        }
        /// <summary>
        /// 获取客户端公共密钥
        /// </summary>
        /// <param name="browserId"></param>
        /// <param name="captchaChannel"></param>
        /// <param name="captcha"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [HttpPostService("获取客户端公共密钥", ApiLogStatus.Enable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck)]
        public async Task<object> UploadKey([FromQuery] string browserId, [FromForm] string captchaChannel, [FromForm] string captcha, [FromForm] string fileName)
        {
            string ip = this.HttpContext.Request.GetClientIp();
            // The form field named by fileName picks which uploaded file holds the key; without it
            // the call ends with NoUploadFile.
            var file = base.Request.Form.Files.GetFile(fileName);
            if (null == file)
            {
                return NoUploadFile();
            }
            System.IO.StreamReader reader = new System.IO.StreamReader(file.OpenReadStream(), System.Text.Encoding.UTF8);
            // The whole file is read as UTF-8 text and passed on as the public key.
            var publicKey = reader.ReadToEnd();
            // The key is saved under the referrer host and browserId, the same pair
            // GetResponeKeyInfo later uses to find it.
            IApiRsaKeyPair result = GetService<IApiRsaKeyPairService>().SaveUploadPublicKey(base.HttpContext.Request.GetUrlReferrerHost(), browserId, publicKey);

            // When nothing is saved the caller gets NoResponePublicKey(false); otherwise the saved
            // key, its format and expiry.
            return result == null ? KeyInfo.NoResponePublicKey(false) : KeyInfo.HasResponePublicKey(result.Key, result.PublicKeyFormat.ToString(), result.ExpireAt, "UploadKey");
        }

        /// <summary>
        /// 获取验证码图片
        /// </summary>
        /// <param name="once"></param>
        /// <param name="browserId"></param>
        /// <returns></returns>
        [ResponeCache(30)]
        [HttpGetService("获取验证码图片", ApiLogStatus.Enable, TokenCheckType.NotCheck, AuthorizationCheckType.NotCheck)]
        public object ImageCaptcha(string once, string browserId)
        {
            string ip = this.HttpContext.Request.GetClientIp();
            // A captcha matches only when once, browserId and the Image show format all agree and
            // its ExpiredTime is still after the current timestamp.
            var captcha = GetObject<Captcha>(p => p.Once == once && p.ShowFormat == CaptchaShowFormat.Image && p.BrowserId == browserId && p.ExpiredTime > DateTime.Now.ToLongTimeStamp());

            if (captcha == null)
            {
                // 空白的图片
                byte[] emptyImage = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");
                return File(emptyImage, "image/png");
            }

            // The image is rendered at 120 by 40 pixels with a 24-point font from the captcha's
            // State text.
            int width = 120;
            int height = 40;
            int fontSize = 24;
            var captchaService = GetService<IImageCaptchaService>();
            var bytes = captchaService.CreateValidateGraphic(captcha.State, width, height, fontSize);
            return File(bytes, "image/png");
        }

        #region 路由状态(SSOLogin生成，Route解开)

        /// <summary>
        /// 路由状态密钥(32位字符)：设置项 Developer:RouteStateKey
        /// </summary>
        private string GetRouteStateKey()
        {
            // Both GetRouteUrl and Route read this setting, so changing it makes any route state
            // issued under the old value undecryptable.
            return WebApplication.GetAppSettings()["Developer:RouteStateKey"];
        }

        /// <summary>
        /// 会话令牌：请求中的token，没有时取会话标识
        /// </summary>
        private string GetSessionToken()
        {
            return HttpContext.GetRequestToken("token", true);
        }

        /// <summary>
        /// 路由地址：state为token、authorization与url用路由状态密钥AES加密后再Base64编码
        /// </summary>
        private string GetRouteUrl(string token, string authorization, string url)
        {
            IEncryptService encryptService = GetService<IEncryptService>();
            string stateText = "token=" + System.Web.HttpUtility.UrlEncode(token)
                + "&authorization=" + System.Web.HttpUtility.UrlEncode(authorization)
                + "&url=" + System.Web.HttpUtility.UrlEncode(url);
            // The state is AES-encrypted with the route state key and Base64-encoded, then
            // URL-encoded below because Base64 text can contain '+', '/' and '='.
            string state = encryptService.EncodeBase64(encryptService.AesEncrypt(stateText, GetRouteStateKey()));
            // The absolute URL uses the current request's scheme and host, so Route is reached on
            // the same host that issued the state.
            return Request.GetScheme() + "://" + Request.GetHost() + "/Route?state=" + System.Web.HttpUtility.UrlEncode(state);
        }

        #endregion
    }
}
