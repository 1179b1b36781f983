/*
 * Abstract base for account-management API controllers. It covers captcha issue and display,
 * password and captcha login, OAuth2 and WeChat login callbacks, session check and sign-out,
 * linking an email or phone number, and RSA public-key exchange. Most actions first resolve the
 * calling client app through IAccountAdapterService and answer CurrentAppNotExists when none is
 * found. Captcha-guarded logins fetch an AccountCaptcha, verify it with
 * IAccountService.CheckCaptcha, load or create the Models.Account, and hand it to CreateSession,
 * which signs in through IAccountSessionService and writes token, XingMing and Authorization
 * cookies. GetSessionType reads the concrete subclass's ControllerApiAccessLevelAttribute, so that
 * attribute chooses admin, merchant or member sessions and login captcha usage, while subclasses
 * supply SendCaptchaMessageAsync to deliver codes.
 */
using System;
using System.Buffers.Text;
using System.IO;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Account.Entities;
using Torlador.Melbetro.Account.Models;
using Torlador.Melbetro.Account.Services;
using Torlador.Melbetro.Account.Session;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.Account.Controllers
{
    using Exception = System.Exception;
    /// <summary>
    /// 账户管理Controller基类
    /// </summary>
    public abstract class BaseAccountController : Controller<IRequestTerminal>
    {
        /// <summary>
        /// 发送验证码消息
        /// </summary>
        /// <param name="unapp">请求的终端应用</param>
        /// <param name="usageType">验证码使用目的</param>
        /// <param name="code">验证码</param>
        /// <param name="channel">接收通道</param>
        /// <param name="channelType">通道类型</param>
        /// <param name="fromIp">来源ip</param>
        /// <param name="duration">有效时长(秒)</param>
        protected abstract Task SendCaptchaMessageAsync(IRequestClientApp unapp, CaptchaUsageType usageType, string code,
            string channel, ChannelType channelType, string fromIp, int duration);

        /// <summary>
        /// 重载调用返回默认
        /// </summary>
        protected override Torlador.Melbetro.Core.IDBSession DbSession => Config.GetConfig().DbSession;

        /// <summary>
        /// 初始化请求终端
        /// </summary>
        protected override async Task<IRequestTerminal> InitialTerminalAsync(IApiService apiService, bool checkToken, bool checkAuthorization)
        {
            // The terminal is built lazily, once per controller instance. Later calls return the
            // same object, so apiService, checkToken and checkAuthorization play no part here.
            if (Terminal == null)
            {
                // The first constructor argument is null. Only the client info gathered from the
                // current request is supplied.
                Terminal = new RequestTerminal(null, GetClientInfo());
            }

            // Task.FromResult wraps the already-built terminal, so the method completes
            // synchronously even though it is declared async.
            return await Task.FromResult(Terminal);
        }

        /// <summary>
        /// 消核验接口是否正常工作的示例
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        [HttpGetService("核验接口是否正常工作的示例", ApiLogStatus.Enable, TokenCheckType.AlwaysCheck, AuthorizationCheckType.CheckAll, PermissionCheckType.AlwaysCheck)]
        public async Task<object> Test([Service] IAccountAdapterService adapterService)
        {
            var adminAccount = GetObject<Models.Account>(p => p.LoginName == "admin");
            var accountService = GetService<IAccountService>();
            var encryptService = GetService<IEncryptService>();
            var passwordHash = encryptService.MD5("<ADMIN_PASSWORD>").ToLower();
            accountService.SetPassword(null, adminAccount, passwordHash);
            var keyPair = GetObject<ClientRsaKeyPair>("da491149-cd0f-40ec-ac02-650288c79431");
            var encryptedPassword =
                "WbqcZ8zWtUicF4StczfylWJdVUBFJOATyvvGoT8ZHOmP5WogW0aKIv9er8TaBWJxww9IdPCG6jfGvA+mbosO9X3lXAO/MY03f4vFJD/5ESxrz/8tIyoGMd+zxXFCdp7pswNgN/SO+HKJY7/X1L5uUUzVsBvsKQNShDGxguUp1FUMiNmz45zkpdBAkerB+x5eX8Zj2kjjxTmmo+yeltP6oHNE8h9TGeXvtrabCJ1iZpW4cYlsEmWBJMh2rEbYyHfR3Q7N8NWO902yOF6+tgAvVROC0oTlvNPLMNpTgLJECOIss+bNA33fGjO8AUPmh2Wwps88PupN/Nl/+qKRBO0w1w==";
            var decryptedPassword = encryptService.RsaDecrypt(encryptedPassword, keyPair.PrivateKey, keyPair.PrivateKeyFormat,
                RSAEncryptionPadding.OaepSHA256);
            accountService.CheckPassword(null, adminAccount, decryptedPassword);
            // The reply carries the client app the adapter resolved from the HttpContext, together
            // with the request's authorization value.
            return new
            {
                ClientApp = await adapterService.GetClientAppAsync(HttpContext),
                Request = GetRequestAuthorization()
            };
        }

        /// <summary>
        /// 应用授权
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="unionAppId">需要获取授权应用的联合ID</param>
        [HttpPostService("应用授权")]
        public async Task<object> AppAuthorize([Service] IAccountAdapterService adapterService, string unionAppId)
        {
            var accountService = GetService<IAccountService>();

            // The calling app must resolve from the HttpContext. On failure the error is logged
            // with the client IP.
            var requestClientApp = await adapterService.GetClientAppAsync(HttpContext);
            if (requestClientApp == null) return LogError(ResultCode.CurrentAppNotExists, HttpContext.Request.GetClientIp());

            // A live AccountSession is required. Its OpenId and UnionAppId identify the
            // authorization the caller already holds.
            var session = GetSessionData<AccountSession>();
            if (session == null) return LogError(ResultCode.NoSession, GetClientIp());

            // The authorization is found by OpenId alone and must then belong to the same union
            // app as the session. A missing record or a different UnionAppId is answered as
            // CurrentAppNoAuth, with the session's union app id logged.
            var appAuth = GetObject<AccountAppAuth>(obj => obj.OpenId == session.OpenId);
            if (appAuth == null || appAuth.UnionAppId != session.UnionAppId)
                return LogError(ResultCode.CurrentAppNoAuth, "UnionAppId:" + session.UnionAppId);

            // The target app is resolved from the supplied unionAppId, not from the request. This
            // lets the calling app obtain a grant for another app on behalf of the same account.
            var targetApp = await adapterService.GetClientAppAsync(unionAppId);
            if (targetApp == null) return LogError(ResultCode.CurrentAppNotExists, "UnionAppId:" + unionAppId);

            // The account comes from the caller's existing authorization, so the new grant is tied
            // to that same account.
            var account = GetObject<Models.Account>(appAuth.AccountId);

            // A null result from AccountAuthorize is reported as AppAuthorizeFailed, without any
            // extra detail.
            var newAppAuth = accountService.AccountAuthorize(targetApp, account);
            if (newAppAuth == null) return LogError(ResultCode.AppAuthorizeFailed);

            // Only the identifiers of the new grant are returned: its key, OpenId, union app id
            // and merchant id.
            return new
            {
                // ReSharper disable once PossibleNullReferenceException
                Key = newAppAuth.Key,
                newAppAuth.OpenId,
                newAppAuth.UnionAppId,
                newAppAuth.MerchId
            };
        }

        #region 账户管理

        /// <summary>
        /// 图文验证码
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="once">一次性登陆认证码</param>
        /// <param name="browserId">浏览器ID</param>
        [ResponeCache(30)]
        [HttpGetService("图文验证码")]
        public object ImageCaptcha([Service] IAccountAdapterService adapterService, string once, string browserId)
        {
            var ip = HttpContext.Request.GetClientIp();
            // Only an image-format captcha is drawn, and it must match both the one-time code and
            // the browser id. It must also still be unexpired, which is checked by comparing
            // ExpiredTime with the current time as a long timestamp.
            var captcha = GetObject<AccountCaptcha>(p => p.Once == once && p.ShowFormat == CaptchaShowFormat.Image &&
                                                         p.BrowserId == browserId &&
                                                         p.ExpiredTime > DateTime.Now.ToLongTimeStamp());

            if (captcha == null)
            {
                // When no captcha matches, a fixed embedded image is returned instead of an error
                // result. The endpoint therefore answers with an image in every case.
                return File(Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7"), "image/png");
            }

            // The adapter renders captcha.State into PNG bytes using the fixed arguments 120, 40
            // and 24.
            var imageBytes = adapterService.GenerateImageCaptcha(captcha.State, 120, 40, 24);
            return File(imageBytes, "image/png");
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="usageType">验证码使用目的</param>
        /// <param name="user">用户标识(手机号码|邮箱地址|登录账号)</param>
        /// <param name="channelType">通道类型</param>
        /// <param name="browserId">浏览器ID</param>
        [HttpPostService("获取验证码")]
        public async Task<object> GetCaptcha(
            [Service] IAccountAdapterService adapterService,
            [FromForm] CaptchaUsageType usageType,
            [FromForm] string user,
            [FromForm] ChannelType channelType,
            [FromForm] string browserId)
        {
            var accountService = GetService<IAccountService>();
            var ip = HttpContext.Request.GetClientIp();

            // 请求终端消息
            var unApp = await adapterService.GetClientAppAsync(HttpContext);
            // Without a resolvable client app, no captcha is generated and the failure is logged
            // with the caller's IP.
            if (unApp == null) return LogError(ResultCode.CurrentAppNotExists, ip);

            // 验证码有效尚未失效
            var captcha = GetObject<AccountCaptcha>(p =>
                p.BrowserId == browserId && p.ExpiredTime > DateTime.Now.ToLongTimeStamp());

            // Any unexpired captcha for this browser id blocks a new one, whatever the user, usage
            // or channel. The user value is echoed in the CaptchaExists error.
            if (captcha != null)
            { 
                 return ErrorResult(ResultCode.CaptchaExists, user);                
            }

            // toUser is the delivery target handed to the generator and the sender. showFormat
            // starts as Raw. account is looked up only so that disabled users can be rejected.
            var toUser = "";
            var showFormat = CaptchaShowFormat.Raw;
            Models.Account account = null;

            // The channel decides the target, the display format and which account field must
            // match user. PhoneNumber matches on PhoneNumber and keeps Raw. Email matches on Email
            // and switches to Image. Default matches on LoginName.
            switch (channelType)
            {
                case ChannelType.PhoneNumber:
                {
                    toUser = user;
                    account = GetObject<Models.Account>(obj => obj.PhoneNumber == user);
                    break;
                }
                case ChannelType.Email:
                {
                    toUser = user;
                    showFormat = CaptchaShowFormat.Image;
                    account = GetObject<Models.Account>(obj => obj.Email == user);
                    break;
                }
                case ChannelType.Default:
                {
                    var scheme = HttpContext.Request.GetScheme("X-Scheme");
                    var host = HttpContext.Request.GetHost("X-Host");
                    toUser =
                        $"{scheme}://{host}{HttpContext.Request.PathBase}{HttpContext.Request.Path.Value.ToLower().Replace("getcaptcha", "imagecaptcha")}/{browserId}";

                    showFormat = CaptchaShowFormat.Image;
                    account = GetObject<Models.Account>(obj => obj.LoginName == user);
                    break;
                }
                // Wechat leaves toUser empty, keeps the Raw format and does no account lookup.
                case ChannelType.Wechat:
                {
                    break;
                }
                // Any other channel sends to user exactly as given, in Image format, with no
                // account check.
                default:
                {
                    toUser = user;
                    showFormat = CaptchaShowFormat.Image;
                    break;
                }
            }

            // A negative Status marks an account that may not receive codes. A missing account is
            // allowed, so codes can be issued to phone numbers or emails that LoginByCaptcha will
            // later register.
            if (account != null && account.Status < 0)
                return ErrorResult(ResultCode.AccountStatusError, user);

            // Second throttle: an unexpired captcha for the same user and the same app id also
            // blocks a new one. This covers repeat requests that arrive under a different browser
            // id.
            if (captcha == null)
            {
                captcha = GetObject<AccountCaptcha>(p =>
                    p.User == user && p.UnionAppId == unApp.AppId && p.ExpiredTime > DateTime.Now.ToLongTimeStamp());
            }
            
            if (captcha != null)
            { 
                return ErrorResult(ResultCode.CaptchaExists, user);                
            }

            // The code lives 180 seconds. The same value goes to GenerateCaptcha and to
            // SendCaptchaMessageAsync as the stated duration.
            const int timeout = 180;
            var captchaCode = accountService.GenerateCaptcha(unApp, user, usageType, showFormat, channelType, toUser,
                browserId, ip, timeout);

            // For Default, the generated code is returned in the response body instead of being
            // sent through SendCaptchaMessageAsync.
            if (channelType == ChannelType.Default)
            {
                return new
                {
                    Code = captchaCode
                };
            }

            // Delivery for every non-Default channel, Wechat included, is left to the derived
            // class. toUser may therefore be empty here.
            await SendCaptchaMessageAsync(unApp, usageType, captchaCode, toUser, channelType, ip, timeout);

            return "验证码已发送";
        }

        /// <summary>
        /// 登录 WebSocket
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        [WebSocketService("登录(WebSocket)")]
        public async Task Login([Service] IAccountAdapterService adapterService)
        {
            // A request that is not a WebSocket upgrade simply ends without any response body.
            if (!HttpContext.WebSockets.IsWebSocketRequest) return;

            var requestClientApp = await adapterService.GetClientAppAsync(HttpContext);
            // The socket is accepted only after the client app resolves. Otherwise the failure is
            // logged and the handshake is not completed.
            if (requestClientApp == null)
            {
                LogError(ResultCode.CurrentAppNotExists, HttpContext.Request.GetClientIp());
                return;
            }

            try
            {
                // The using declaration disposes the socket once the receive loop in
                // OnWebSocketReceivedMessageAsync returns.
                using var webSocket = await HttpContext.WebSockets.AcceptWebSocketAsync();
                await OnWebSocketReceivedMessageAsync(webSocket, GetRequestAuthorization());
            }
            catch (Exception)
            {
                // Any exception from accepting the socket or from the receive loop becomes a 500
                // status code. Nothing is logged here.
                HttpContext.Response.StatusCode = StatusCodes.Status500InternalServerError;
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="___data">加密的登录数据(userid、pwd、captcha)</param>
        /// <param name="browserId">浏览器ID</param>
        /// <param name="captchaChannel">验证码通道</param>
        [RequestEncrypt(typeof(ClientKeyPairService), "userid", "pwd", "captcha")]
        [ArgumentRule("___data", "数据", 1, 2048)]
        [ArgumentRule("captchaChannel", "验证码通道", 10, 200)]
        [ArgumentRule("browserId", "浏览器ID", 10, 250)]
        [HttpPostService("登录")]
        public async Task<object> Login([Service] IAccountAdapterService adapterService,
            string browserId, [FromForm] string ___data, [FromForm] string captchaChannel)
        {
            // ___data must be a JSON string. Anything else is answered as IllegalLogin before any
            // lookup or captcha check.
            if (!JsonHelper.IsJsonString(___data))
            {
                return ErrorResult(ResultCode.IllegalLogin);
            }

            // The JSON is parsed with web defaults, and the userid, pwd and captcha fields are
            // read from the result.
            var jsonObj = JsonHelper.FormatJsonString(___data, JsonSerializerDefaults.Web);

            var userid = jsonObj.Get<string>("userid");
            var pwd = jsonObj.Get<string>("pwd");
            var captcha = jsonObj.Get<string>("captcha");

            // The three fields are checked in order, so a body missing both pwd and captcha
            // reports PasswordIsNull first.
            if (string.IsNullOrEmpty(userid))
            {
                return ErrorResult(ResultCode.UserIdIsNull);
            }

            if (string.IsNullOrEmpty(pwd))
            {
                return ErrorResult(ResultCode.PasswordIsNull);
            }

            if (string.IsNullOrEmpty(captcha))
            {
                return ErrorResult(ResultCode.CaptchaIsNull);
            }

            var ip = HttpContext.Request.GetClientIp();
            var accountService = GetService<IAccountService>();

            // 请求终端消息
            var unApp = await adapterService.GetClientAppAsync(HttpContext);
            if (unApp == null) return LogError(ResultCode.CurrentAppNotExists, ip);

            // 获取对应的验证码
            var usageType = CaptchaUsageType.MemberUserLogin;
            // The login captcha usage follows the session type of the concrete controller: admin,
            // merchant, or member for everything else.
            switch (GetSessionType())
            {
                case SessionType.AdminSession:
                    usageType = CaptchaUsageType.AdminUserLogin;
                    break;
                case SessionType.MerchantUserSession:
                    usageType = CaptchaUsageType.MerchmantUserLogin;
                    break;
                case SessionType.MemberSession:
                    break;
                default:
                    break;
            }

            // The stored captcha is located by app, usage, channel and browser id. The submitted
            // text is compared afterwards by CheckCaptcha, and a miss at either step gives the
            // same CaptchaCodeCheckFailed error.
            var captchaEntity = accountService.GetCaptcha(unApp, usageType, captchaChannel, browserId);
            if (captchaEntity == null)
                return LogError(ResultCode.CaptchaCodeCheckFailed, ip);


            // 验证验证码
            if (!accountService.CheckCaptcha(captchaEntity, captcha, true))
                return LogError(ResultCode.CaptchaCodeCheckFailed, ip);

            // The captcha is verified before the account is looked up. An unknown login name is
            // therefore reported only after a valid captcha, and it is logged with the submitted
            // user id.
            var account = GetObject<Models.Account>(o => o.LoginName == userid);
            if (account == null) return LogError(ResultCode.AccountNotExists, userid);

            // A disabled account (negative Status) gets an ErrorResult without logging, unlike the
            // missing-account and bad-password cases.
            if (account.Status < 0)
                return ErrorResult(ResultCode.AccountStatusError, userid);

            // 校验用户名密码
            if (!accountService.CheckPassword(unApp, account, pwd))
                return LogError(ResultCode.CheckAccountFailed, HttpContext.Request.GetClientIp());

            // Session creation, the returned token and the cookies are shared with LoginByCaptcha
            // through CreateSession.
            return await CreateSession(account, unApp, browserId);
        }

        /// <summary>
        /// 验证码登录
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="captcha">验证码</param>
        /// <param name="captchaChannel">验证码通道</param>
        /// <param name="browserId">浏览器ID</param>
        [ArgumentRule("captchaChannel", "", 11, 11)]
        [ArgumentRule("captcha", " 验证码", 6, 12)]
        [HttpPostService("验证码登录")]
        public async Task<object> LoginByCaptcha([Service] IAccountAdapterService adapterService,
            [FromForm] string captcha, [FromForm] string captchaChannel, [FromForm] string browserId)
        {
            var ip = HttpContext.Request.GetClientIp();
            var accountService = GetService<IAccountService>();

            // 请求终端消息
            var unApp = await adapterService.GetClientAppAsync(HttpContext);
            if (unApp == null) return LogError(ResultCode.CurrentAppNotExists, ip);

            // 获取对应的验证码
            var usageType = CaptchaUsageType.MemberUserLogin;
            // The same session-type mapping as password login applies, so a code issued for member
            // login is not found by an admin controller.
            switch (GetSessionType())
            {
                case SessionType.AdminSession:
                    usageType = CaptchaUsageType.AdminUserLogin;
                    break;
                case SessionType.MerchantUserSession:
                    usageType = CaptchaUsageType.MerchmantUserLogin;
                    break;
                case SessionType.MemberSession:
                    break;
                default:
                    break;
            }

            // Here captchaChannel is both the lookup key for the captcha and, below, the phone
            // number or email used to find or create the account.
            var captchaEntity = accountService.GetCaptcha(unApp, usageType, captchaChannel, browserId);
            if (captchaEntity == null)
                return LogError(ResultCode.CaptchaCodeCheckFailed, ip);


            // 验证验证码
            if (!accountService.CheckCaptcha(captchaEntity, captcha, true))
                return LogError(ResultCode.CaptchaCodeCheckFailed, ip);

            // The account is matched according to the channel stored on the captcha record, not a
            // channel sent by the client.
            Models.Account account = null;
            var channel = captchaEntity.ChannelType;
            switch (channel)
            {
                case ChannelType.PhoneNumber:
                    account = GetObject<Models.Account>(obj => obj.PhoneNumber == captchaChannel);
                    break;
                case ChannelType.Email:
                    account = GetObject<Models.Account>(obj => obj.Email == captchaChannel);
                    break;
                case ChannelType.Wechat:
                {
                    break;
                }
            }

            // A disabled account is rejected after the captcha has already been checked.
            if (account != null && account.Status < 0)
                return ErrorResult(ResultCode.AccountStatusError, captchaChannel);

            // An unknown phone number or email is registered on the spot. The new account is
            // stamped with the channel, first app id, first timestamp and first IP, then saved
            // with the Add state, and the returned object is used for the session. For Wechat or
            // any other channel, the new account gets neither a phone number nor an email.
            if (account == null)
            {
                account = new Models.Account
                {
                    Channel = channel,
                    FirstUnionAppId = unApp.AppId,
                    FirstTime = DateTime.Now.ToLongTimeStamp(),
                    FirstIp = ip
                };

                switch (channel)
                {
                    case ChannelType.PhoneNumber:
                        account.PhoneNumber = captchaChannel;
                        break;
                    case ChannelType.Email:
                        account.Email = captchaChannel;
                        break;
                    case ChannelType.Wechat:
                    {
                        break;
                    }
                }

                account.SetState(ObjectStateType.Add);
                account = SaveAndGetObject(account);
            }

            // Existing and newly created accounts both go through CreateSession in the same way.
            return await CreateSession(account, unApp, browserId);
        }

        /// <summary>
        /// 检查会话
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="token">会话标识(token)</param>
        [ArgumentRule("token", "会话标识(token)", 3, 50)]
        [HttpPostService("{token}", "检查会话")]
        public async Task<object> CheckSession([Service] IAccountAdapterService adapterService, string token)
        {
            var sessionService = GetService<IAccountSessionService>();

            var msg = "";
            var isSuccess = false;
            var json = new JsonObject();

            var requestClientApp = await adapterService.GetClientAppAsync(HttpContext);
            if (requestClientApp == null)
                return LogError(ResultCode.CurrentAppNotExists, HttpContext.Request.GetClientIp());

            var unappid = requestClientApp.AppId;

            // CheckAccessToken validates the route token against the app and the current client
            // info. A null result means the session is invalid or gone.
            var session = sessionService.CheckAccessToken(requestClientApp, token, GetClientInfo());

            if (session == null)
            {
                isSuccess = false;
                msg = string.Format("会话({0})失效，请重新登陆。", token);
            }
            else if (HttpContext.GetRequestToken("token", false) != token)
            {
                // The token in the route must equal the token carried by the request itself,
                // otherwise the data is treated as inconsistent.
                isSuccess = false;
                msg = string.Format("会话({0})数据不一致，请重新登陆。", token);
            }
            else
            {
                // The session data is re-read from the HttpContext instead of using the value
                // returned by CheckAccessToken.
                session = HttpContext.GetSessionData<AccountSession>();
                if (session == null)
                {
                    isSuccess = false;
                    msg = string.Format("会话({0})数据丢失，请重新登陆。", token);
                }
                else
                {
                    // 请求的终端应用对应的AppId必须该账户已联合授权
                    var appAuth =
                        GetObject<AccountAppAuth>(obj =>
                            obj.OpenId == session.OpenId && obj.UnionAppId == unappid);
                    // The account must have authorized exactly the requesting app, matched on both
                    // OpenId and app id.
                    if (appAuth == null)
                    {
                        isSuccess = false;
                        msg = string.Format("会话({0})验证失败，应用未授权。", token);
                    }
                    else
                    {
                        // A missing or disabled account fails the check even when the token itself
                        // is valid.
                        var account = GetObject<Models.Account>(appAuth.AccountId);
                        if (account == null)
                        {
                            isSuccess = false;
                            msg = string.Format("会话({0})验收失败，账户不存在。", token);
                        }
                        else if (account.Status < 0)
                        {
                            isSuccess = false;
                            msg = string.Format("会话({0})验收失败，账户异常。", token);
                        }
                        else
                        {
                            // The JSON XingMing prefers the session nickname and falls back to the
                            // login name. The XingMing cookie below always uses the login name,
                            // and it is skipped when the login name is empty.
                            isSuccess = true;
                            json.Add("token", token);
                            json.Add("XingMing",
                                string.IsNullOrEmpty(session.NickName) ? account.LoginName : session.NickName);

                            if (!string.IsNullOrEmpty(token))
                            {
                                Response.Cookies.Append("token", token);
                            }

                            if (!string.IsNullOrEmpty(account.LoginName))
                            {
                                Response.Cookies.Append("XingMing", account.LoginName);
                            }

                            // The request's Authorization value is copied into a cookie only when
                            // it is non-empty, matching what CreateSession does.
                            var authToken = HttpContext.Request.GetAuthorization();
                            if (!string.IsNullOrEmpty(authToken))
                            {
                                Response.Cookies.Append("Authorization", authToken);
                            }
                        }
                    }
                }
            }

            // Every failure path shares the CheckSessionFailed code. The message names the failing
            // step and is logged at info level before it is returned.
            if (!isSuccess)
            {
                LogInfo(ResultCode.CheckSessionFailed, msg);
                return ErrorResult(ResultCode.CheckSessionFailed, msg);
            }

            return new DataResult(isSuccess, msg, json);
        }


        /// <summary>
        /// 退出登录
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        [HttpPostService("退出登录")]
        public async Task<object> Logout([Service] IAccountAdapterService adapterService)
        {
            var requestClientApp = await adapterService.GetClientAppAsync(HttpContext);
            if (requestClientApp == null)
                return LogError(ResultCode.CurrentAppNotExists, HttpContext.Request.GetClientIp());

            var svc = GetService<IAccountSessionService>();

            // The token comes from the request. A missing or invalid token returns code -1 with
            // the referrer URL and Code 0000, and no sign-out happens.
            var token = GetAccessToken();
            if (string.IsNullOrEmpty(token) || svc.CheckAccessToken(requestClientApp, token, GetClientInfo()) == null)
            {
                return new ErrorResult(-1, "非法请求", new
                { // 读取当前 URL
                    URL = HttpContext.Request.GetUrlReferrer(),
                    Code = "0000"
                });

            }

            // SignOut receives the same client info used for validation. Only the token cookie is
            // deleted; the XingMing and Authorization cookies set at login remain.
            svc.SignOut(requestClientApp, token, GetClientInfo());
            Response.Cookies.Delete("token");

            var result = new DataResult(true, "安全退出系统。", new { });

            return result;
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="oldPwd">旧密码</param>
        /// <param name="newPwd">新密码</param>
        [RequestEncrypt(typeof(ClientKeyPairService), "oldPwd", "newPwd")]
        [ArgumentRule("token", "会话标识(token)", 3, 50)]
        [HttpPostService("修改密码")]
        public async Task<object> ModifyPassword([Service] IAccountAdapterService adapterService, string oldPwd,
            string newPwd)
        {
            var requestClientApp = await adapterService.GetClientAppAsync(HttpContext);
            if (requestClientApp == null)
                return LogError(ResultCode.CurrentAppNotExists, HttpContext.Request.GetClientIp());

            var session = GetSessionData<AccountSession>();
            if (session == null)
            {
                return NoSessionRequest();
            }

            // The authorization is fetched by using OpenId as the object key and must belong to
            // the session's union app. Otherwise ClientAppNotExists is returned.
            var appAuth = GetObject<AccountAppAuth>(session.OpenId);
            if (appAuth == null || appAuth.UnionAppId != session.UnionAppId) return ClientAppNotExists();

            // the old password checked and the new one set as Login checks it (AccountService)
            var accountService = GetService<IAccountService>();
            var account = GetObject<Models.Account>(appAuth.AccountId);
            // A wrong old password is logged with the client IP and leaves the stored password
            // unchanged.
            if (!accountService.CheckPassword(requestClientApp, account, oldPwd))
                return LogError(ResultCode.CheckAccountFailed, HttpContext.Request.GetClientIp());
            accountService.SetPassword(requestClientApp, account, newPwd);

            // An empty object is the success reply.
            return new { };
        }

        #endregion

        #region 账户设置

        /// <summary>
        /// 链接邮箱地址
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="email">邮箱地址</param>
        /// <param name="code">验证码</param>
        [ArgumentRule("email", "邮箱地址", 10, 200)]
        [ArgumentRule("code", "验证码", 1, 50)]
        [HttpPostService("链接邮箱地址")]
        public async Task<object> SetEmailAddress([Service] IAccountAdapterService adapterService,
            [FromForm] string email, string code)
        {
            var requestClientApp = await adapterService.GetClientAppAsync(HttpContext);
            if (requestClientApp == null)
                return LogError(ResultCode.CurrentAppNotExists, HttpContext.Request.GetClientIp());

            var session = GetSessionData<AccountSession>();
            if (session == null)
            {
                return NoSessionRequest();
            }

            var appAuth = GetObject<AccountAppAuth>(session.OpenId);
            if (appAuth == null || appAuth.UnionAppId != session.UnionAppId) return ClientAppNotExists();

            // 验证发送到该邮箱的验证码
            var accountService = GetService<IAccountService>();
            // The captcha must have been issued to this exact email for the requesting app and
            // must still be unexpired. CheckCaptcha then compares the submitted code.
            var captchaEntity = GetObject<AccountCaptcha>(p =>
                p.User == email && p.UnionAppId == requestClientApp.AppId &&
                p.ExpiredTime > DateTime.Now.ToLongTimeStamp());
            if (captchaEntity == null || !accountService.CheckCaptcha(captchaEntity, code, true))
                return LogError(ResultCode.CaptchaCodeCheckFailed, HttpContext.Request.GetClientIp());

            var account = GetObject<Models.Account>(appAuth.AccountId);

            // The address is written to the account behind the session's authorization and saved
            // immediately. The reply echoes the account key, email and merchant key.
            account.Email = email;
            account.SetState(ObjectStateType.Modify);
            SaveObject(account, true);

            return new
            {
                Key = account.Key,
                account.Email,
                account.MerchKey
            };
        }

        /// <summary>
        /// 链接手机号码
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="telephoneNo">手机号码</param>
        /// <param name="code">短信验证码</param>
        [ArgumentRule("code", "短信验证码", 4, 8)]
        [ArgumentRule("telephoneNo", "手机号", 5, 11)]
        [HttpPostService("链接手机号码")]
        public async Task<object> SetTelephoneNo([Service] IAccountAdapterService adapterService, string telephoneNo,
            string code)
        {
            var unApp = await adapterService.GetClientAppAsync(HttpContext);
            if (unApp == null)
                return LogError(ResultCode.CurrentAppNotExists, HttpContext.Request.GetClientIp());

            var session = GetSessionData<AccountSession>();
            if (session == null)
            {
                return NoSessionRequest();
            }

            // Unlike SetEmailAddress, the authorization is matched on both OpenId and the
            // requesting app id in a single query.
            var appAuth = GetObject<AccountAppAuth>(p => p.OpenId == session.OpenId && p.UnionAppId == unApp.AppId);
            if (appAuth == null) return ClientAppNotExists();

            // 验证发送到该手机号码的短信验证码
            var accountService = GetService<IAccountService>();
            // The SMS captcha must have been issued to this exact number for the requesting app
            // and still be unexpired.
            var captchaEntity = GetObject<AccountCaptcha>(p =>
                p.User == telephoneNo && p.UnionAppId == unApp.AppId &&
                p.ExpiredTime > DateTime.Now.ToLongTimeStamp());
            if (captchaEntity == null || !accountService.CheckCaptcha(captchaEntity, code, true))
                return LogError(ResultCode.CaptchaCodeCheckFailed, HttpContext.Request.GetClientIp());

            var account = GetObject<Models.Account>(appAuth.AccountId);

            // The phone number is overwritten and saved at once. The reply echoes the account key,
            // phone number and merchant key.
            account.PhoneNumber = telephoneNo;
            account.SetState(ObjectStateType.Modify);
            SaveObject(account, true);

            return new
            {
                Key = account.Key,
                account.PhoneNumber,
                account.MerchKey
            };
        }
        #endregion

        #region 登录相关

        /// <summary>
        /// OAuth2的登录接口
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="code">登录code</param>
        /// <param name="fromIp">来源ip</param>
        [ArgumentRule("code", "加密code", 1, 2000)]
        [ArgumentRule("fromIp", "fromIp", 1, 100)]
        [HttpPostService("OAuth2的登录接口")]
        public async Task<object> LoginByOAuth2([Service] IAccountAdapterService adapterService, string code, string fromIp)
        {
            var sessionService = GetService<IAccountSessionService>();
            // DecryptLoginCode yields the account id and union app id. A null result ends the
            // request with the submitted code echoed in the error.
            var authApp = sessionService.DecryptLoginCode(code);
            if (authApp == null)
                return ErrorResult(ResultCode.DecryptLoginCodeFailed, code);

            // The app comes from the decrypted code rather than from the request headers.
            var unApp = await adapterService.GetClientAppAsync(authApp.UnionAppId);
            if (unApp == null)
                return LogError(ResultCode.CurrentAppNotExists, HttpContext.Request.GetClientIp());

            var account = GetObject<Models.Account>(authApp.AccountId);
            if (account == null)
                return LogError(ResultCode.AccountNotExists, authApp.AccountId.ToString());

            var msg = "验证通过";
            var json = new JsonObject();
            var terminalInfo = GetClientInfo();
            // The sign-in passes the same 30 argument as CreateSession, but records the supplied
            // fromIp instead of the terminal's own client IP.
            var signInResult = await sessionService.SignIn(unApp, account, GetSessionType(), 30,
                terminalInfo, fromIp, terminalInfo.BrowserId);
            if (!signInResult.Success)
                return LogError(ResultCode.LoginFailedByOAuth2, signInResult.Message, HttpContext.Request.GetClientIp());

            // Unlike CreateSession, the cookies are appended unconditionally. A missing
            // Authorization value becomes an empty cookie.
            var token = (signInResult.Data == null) ? "" : signInResult.Data.ObjectKey;
            json.Add("token", token);
            json.Add("XingMing", account.LoginName);
            Response.Cookies.Append("token", token);
            Response.Cookies.Append("XingMing", account.LoginName);
            Response.Cookies.Append("Authorization", HttpContext.Request.GetAuthorization() ?? "");
            return new SuccessResult(json, msg);            
        }
        
        /// <summary>
        /// 微信小程序的回调地址
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="code">登录code</param>
        /// <param name="fromIp">来源ip</param>
        [ArgumentRule("code", "加密code", 1, 2000)]
        [ArgumentRule("fromIp", "fromIp", 1, 100)]
        [HttpPostService("微信小程序的登录回调")]
        public async Task<object> WxAppLoginCallback([Service] IAccountAdapterService adapterService, [FromForm] string code, [FromForm] string fromIp)
        {
            var sessionService = GetService<IAccountSessionService>();
            // This follows the same decrypt, app and account steps as LoginByOAuth2, but a missing
            // app is answered with ErrorResult and is not logged.
            var authApp = sessionService.DecryptLoginCode(code);
            if (authApp == null)
                return ErrorResult(ResultCode.DecryptLoginCodeFailed, code);

            var unApp = await adapterService.GetClientAppAsync(authApp.UnionAppId);
            if (unApp == null)
                return ErrorResult(ResultCode.CurrentAppNotExists, authApp.UnionAppId);

            var account = GetObject<Models.Account>(authApp.AccountId);
            if (account == null)
                return LogError(ResultCode.AccountNotExists, authApp.AccountId.ToString());

            var terminalInfo = GetClientInfo();
            var signInResult = await sessionService.SignIn(unApp, account, GetSessionType(), 30,
                terminalInfo, fromIp, terminalInfo.BrowserId);
            if (!signInResult.Success)
                return LogError(ResultCode.LoginFailedByWxApp, signInResult.Message, HttpContext.Request.GetClientIp());

            // The token, the WeChat ids, and the account key and id are returned in a
            // SuccessResult. No cookies are set.
            return new SuccessResult(new
            {
                token = signInResult.Data?.ObjectKey,
                wxOpenId = account.WxOpenId,
                wxUnionId = account.WxUnionId,
                acountKey = account.Key,
                accountId = account.Id
            }, "操作成功");
        }
        
        /// <summary>
        /// 微信网站的登录回调
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="code">解密code</param>
        /// <param name="fromIp">来源ip</param>
        [ArgumentRule("fromIp", "fromIp", 1, 100, false)]
        [ArgumentRule("code", "加密code", 10, 2000)]
        [HttpPostService("微信网站的登录回调")]
        public async Task<object> WxWebLoginCallback([Service] IAccountAdapterService adapterService, [FromForm] string code, [FromForm] string fromIp)
        {
            var sessionService = GetService<IAccountSessionService>();
            // This uses the same decrypt, app and account resolution as the other WeChat
            // callbacks.
            var authApp = sessionService.DecryptLoginCode(code);
            if (authApp == null)
                return ErrorResult(ResultCode.DecryptLoginCodeFailed, code);

            var unApp = await adapterService.GetClientAppAsync(authApp.UnionAppId);
            if (unApp == null)
                return ErrorResult(ResultCode.CurrentAppNotExists, authApp.UnionAppId);

            var account = GetObject<Models.Account>(authApp.AccountId);
            if (account == null)
                return LogError(ResultCode.AccountNotExists, authApp.AccountId.ToString());

            var terminalInfo = GetClientInfo();
            var signInResult = await sessionService.SignIn( unApp, account, GetSessionType(), 30,
                terminalInfo, fromIp, terminalInfo.BrowserId);
            
            if (!signInResult.Success)
                return LogError(ResultCode.LoginFailedByWxWeb, signInResult.Message, HttpContext.Request.GetClientIp());

            // The login result is serialized to JSON so it can be embedded as a literal inside the
            // script below.
            var result = JsonHelper.GetJsonString(new {
                token = signInResult.Data?.ObjectKey,
                wxOpenId = account.WxOpenId,
                wxUnionId = account.WxUnionId,
                acountKey = account.Key,
                accountId = account.Id
            });
            // The returned page holds a script that passes the result to the top window through
            // postMessage with target origin "*", instead of returning plain JSON.
            return new Torlador.Melbetro.WebApi.ViewResult($"<script type=\"text/javascript\" lang=\"zh-cn\" language =\"javascript\"> top.postMessage({result},\"*\")" +
                $"</script>");
        }
        
        /// <summary>
        /// 微信公众号的登录回调
        /// </summary>
        /// <param name="adapterService">客户端适配器服务</param>
        /// <param name="code">加密code</param>
        /// <param name="state">状态</param>
        /// <param name="fromIp">来源ip</param>
        [ArgumentRule("fromIp", "fromIp", 1, 100, false)]
        [ArgumentRule("code", "加密code", 10, 2000)]
        [ArgumentRule("state", "state", 1, 200)]
        [HttpPostService("微信公众号的登录回调")]
        public async Task<object> WxMpLoginCallback([Service] IAccountAdapterService adapterService, [FromForm] string code,
            [FromForm] string state, [FromForm] string fromIp)
        {
            var sessionService = GetService<IAccountSessionService>();
            var authApp = sessionService.DecryptLoginCode(code);
            if (authApp == null)
                return ErrorResult(ResultCode.DecryptLoginCodeFailed, code);

            var unApp = await adapterService.GetClientAppAsync(authApp.UnionAppId);
            if (unApp == null)
                return ErrorResult(ResultCode.CurrentAppNotExists, authApp.UnionAppId);

            var account = GetObject<Models.Account>(authApp.AccountId);
            if (account == null)
                return LogError(ResultCode.AccountNotExists, authApp.AccountId.ToString());

            var terminalInfo = GetClientInfo();
            var token = "";
            var msg = "";
            // SignIn is wrapped so that an exception is logged as SignInFailed and its message is
            // kept. Success is judged only by a non-empty token, so a successful sign-in with no
            // Data still fails as LoginFailedByWxMp.
            try
            {
                var signInResult = await sessionService.SignIn( unApp, account, GetSessionType(), 30,
                    terminalInfo, fromIp, terminalInfo.BrowserId);
                if (signInResult.Success)
                {
                    token = signInResult.Data?.ObjectKey;
                }
                else
                {
                    msg = signInResult.Message;
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                LogError(ResultCode.SignInFailed, ex.Message, fromIp);
            }
            
            if (string.IsNullOrEmpty(token))
                return LogError(ResultCode.LoginFailedByWxMp, msg, HttpContext.Request.GetClientIp());

            // This returns the same fields as WxAppLoginCallback, but as a bare object without a
            // SuccessResult wrapper.
            return new
            {
                token = token,
                wxOpenId = account.WxOpenId,
                wxUnionId = account.WxUnionId,
                acountKey = account.Key,
                accountId = account.Id
            };
        }
        #endregion
        
        #region 公钥相关

        /// <summary>
        /// 获取请求公钥信息
        /// </summary>
        /// <param name="browserId">浏览器标识</param>
        protected virtual KeyInfo GetRequestKeyInfo(string browserId)
        {
            var ccs = GetService<IClientKeyPairService>();
            // A request-usage key pair bound to this browser id is preferred. Otherwise the
            // service's default pair from GetRsaKeyPair() is used.
            var keyPair = ccs.GetRsaKeyPairByHostKey(browserId, RsaUsageType.ForRequest) ?? ccs.GetRsaKeyPair();

            // With no pair at all, NoRequestPublicKey is returned. Otherwise the key id, format
            // name and expiry are reported, labelled with GetKey.
            return keyPair == null
                ? KeyInfo.NoRequestPublicKey()
                : KeyInfo.HasRequestPublicKey(keyPair.Key, keyPair.PublicKeyFormat.ToString(), keyPair.ExpireAt, "GetKey");
        }

        /// <summary>
        /// 获取响应公钥信息
        /// </summary>
        /// <param name="browserId">浏览器标识</param>
        protected virtual KeyInfo GetResponeKeyInfo(string browserId)
        {
            var ccs = GetService<IClientKeyPairService>();
            // This mirrors GetRequestKeyInfo but looks for a response-usage pair, and labels the
            // result with UploadKey.
            var keyPair = ccs.GetRsaKeyPairByHostKey(browserId, RsaUsageType.ForResponse) ?? ccs.GetRsaKeyPair();

            return keyPair == null
                ? KeyInfo.NoResponePublicKey(false)
                : KeyInfo.HasResponePublicKey(keyPair.Key, keyPair.PublicKeyFormat.ToString(), keyPair.ExpireAt, "UploadKey");
        }

        /// <summary>
        /// 获取公钥信息
        /// </summary>
        /// <param name="browserId">浏览器标识</param>
        /// <param name="key">公钥Key</param>
        [ArgumentRule("browserId", "浏览器ID", 20, 100)]
        [ResponeCache(30)]
        [HttpGetService("获取公钥信息")]
        public object GetKey(string browserId, string key)
        {
            var ip = HttpContext.Request.GetClientIp();
            var ccs = GetService<IClientKeyPairService>();
            // The pair is found by the key argument alone. browserId is only passed on to
            // GetEncryptedPublicKey, and an unknown key returns an empty string.
            var keyPair = ccs.GetRsaKeyPair(key);

            return keyPair == null ? "" : ccs.GetEncryptedPublicKey(browserId, keyPair);
        }

        /// <summary>
        /// 上传公钥
        /// </summary>
        [HttpPostService("上传公钥")]
        public async Task<object> UploadKey([FromForm] string browserId, [FromForm] string captchaChannel, [FromForm] string captcha,
            [FromForm] string fileName)
        {
            var ip = HttpContext.Request.GetClientIp();
            // fileName names the form file field to read. A request without that file is answered
            // by NoUploadFile.
            var file = Request.Form.Files.GetFile(fileName);
            if (file == null)
                return NoUploadFile();

            var adapterService = GetService<IAccountAdapterService>();
            var accountService = GetService<IAccountService>();

            // 请求终端消息
            var unApp = await adapterService.GetClientAppAsync(HttpContext);
            if (unApp == null)
                return LogError(ResultCode.CurrentAppNotExists, ip);


            // The upload is guarded by a captcha issued for UploadPublicKey on this channel and
            // browser id.
            var captchaEntity = accountService.GetCaptcha(unApp, CaptchaUsageType.UploadPublicKey, captchaChannel,
                browserId);
            // 验证验证码
            if (!accountService.CheckCaptcha(captchaEntity, captcha, true))
                return LogError(ResultCode.CaptchaCodeCheckFailed, ip);

            // The whole uploaded file is read as UTF-8 text and passed as the public key to store
            // for this browser id.
            var pubKey = new StreamReader(file.OpenReadStream(),
                    Encoding.UTF8)
                .ReadToEnd();
            var ccs = GetService<IClientKeyPairService>();

            var keyPair = ccs.UploadPublicKey(browserId, pubKey);
            // The reply has the same KeyInfo shape as GetResponeKeyInfo, so clients can handle
            // both the same way.
            return keyPair == null
                ? KeyInfo.NoResponePublicKey(false)
                : KeyInfo.HasResponePublicKey(keyPair.Key, keyPair.PublicKeyFormat.ToString(),
                    keyPair.ExpireAt, "UploadKey");
        }

        #endregion

        #region core method

        /// <summary>
        /// 会话的应用(授权)不存在
        /// </summary>
        private DataResult ClientAppNotExists()
        {
            // This is used when the session's app authorization is missing or mismatched. It
            // returns an ErrorResult with the client IP and, unlike LogError, logs nothing.
            return ErrorResult(ResultCode.CurrentAppNotExists, GetClientIp());
        }

        /// <summary>
        /// 接收WebSocket消息，直到客户端关闭连接(派生类重写以处理消息)
        /// </summary>
        /// <param name="webSocket">已接受的WebSocket</param>
        /// <param name="authorization">请求的授权信息</param>
        protected virtual async Task OnWebSocketReceivedMessageAsync(WebSocket webSocket, string authorization)
        {
            // Frames are received into a 4096-byte buffer and discarded until a close frame
            // arrives, and receiving is cancelled by RequestAborted. The close is then echoed back
            // with the same status and description, and derived classes override this method to
            // act on the content.
            var buffer = new byte[4096];
            var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), HttpContext.RequestAborted);
            while (!result.CloseStatus.HasValue)
            {
                result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), HttpContext.RequestAborted);
            }
            await webSocket.CloseAsync(result.CloseStatus.Value, result.CloseStatusDescription, CancellationToken.None);
        }

        /// <summary>
        /// Shared finish for password and captcha login. It signs the account in for the app with
        /// the controller's session type, the 30 argument, and the terminal's own client IP and
        /// browser id. A failure is logged, using 未知错误 when the service gives no message.
        /// </summary>
        private async Task<object> CreateSession(Models.Account account, IRequestClientApp clientApp, string browserId)
        {
            var sessionService = GetService<IAccountSessionService>();

            var msg = "验证通过";
            var json = new JsonObject();

            var terminalInfo = GetClientInfo();
            var result = await sessionService.SignIn(clientApp, account, GetSessionType(), 30,
                terminalInfo, terminalInfo.ClientIp, terminalInfo.BrowserId);
            if (!result.Success)
            {
                return LogError(ResultCode.LoginFailed, string.IsNullOrEmpty(result.Message) ? "未知错误" : result.Message,
                    HttpContext.Request.GetClientIp());
            }

            // A successful result with no Data yields an empty token. That token still appears in
            // the JSON but is not written as a cookie.
            var token = (result.Data == null) ? "" : result.Data.ObjectKey;
            json.Add("token", token);
            json.Add("XingMing", account.LoginName);
            if (!string.IsNullOrEmpty(token))
            {
                Response.Cookies.Append("token", token);
            }

            if (!string.IsNullOrEmpty(account.LoginName))
            {
                Response.Cookies.Append("XingMing", account.LoginName);
            }

            // The request's Authorization value is mirrored into a cookie only when present,
            // alongside the token and XingMing cookies.
            var authToken = HttpContext.Request.GetAuthorization();
            if (!string.IsNullOrEmpty(authToken))
            {
                Response.Cookies.Append("Authorization", authToken);
            }

            return new SuccessResult(json, msg);
        }

        /// <summary>
        /// 获取会话类型
        /// </summary>
        private SessionType GetSessionType()
        {
            // The attribute is read from the runtime type, so the concrete subclass decides the
            // session type. With no attribute, or an unlisted level, a member session is used. For
            // example, a subclass marked AdminRequest makes both login actions look for
            // AdminUserLogin captchas and sign in admin sessions.
            var attrs = GetType().GetCustomAttribute<ControllerApiAccessLevelAttribute>();
            var sessType = SessionType.MemberSession;
            if (attrs != null)
            {
                switch (attrs.AccessLevel)
                {
                    case ApiAccessLevel.MemberRequest:
                        sessType = SessionType.MemberSession;
                        break;
                    case ApiAccessLevel.MerchantRequest:
                        sessType = SessionType.MerchantUserSession;
                        break;
                    case ApiAccessLevel.AdminRequest:
                        sessType = SessionType.AdminSession;
                        break;
                    default:
                        break;
                }
            }

            return sessType;
        }

        #endregion
    }
}
