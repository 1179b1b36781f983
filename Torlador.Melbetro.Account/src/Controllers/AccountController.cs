/*
 * Exposes account endpoints for a multi-application sign-on service: password and callback logins,
 * session checks, logout, granting an app to an account, and binding an email or phone number.
 * Most actions first resolve the calling union application through the injected adapter service.
 * That app comes either from the HTTP context or from the AppId inside a decrypted login code, and
 * the action stops with CurrentAppNotExists when none is found. Logins go through the session
 * service's SignIn, and the ObjectKey of the returned data becomes the token written into the
 * response body and, in some actions, into cookies. Actions that need a logged-in user read
 * AccountSession from the request and map its OpenId to an AccountAppAuth grant, whose AccountId
 * locates the Account record.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Account.Entities;
using Torlador.Melbetro.Account.Models;
using Torlador.Melbetro.Account.Session;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Core.Message;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.WebApi;
using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Extensions;

namespace Torlador.Melbetro.Account.Controllers
{
    /// <summary>
    /// 账户服务控制器，账户登陆、统一认证授权服务。
    /// </summary>
    [ControllerRoute(ApiAccessLevel.Public, "", "[Controller]/[Action]")]
    public class AccountController : BaseController
    {
        /// <summary>
        /// Supplies the base controller with the database session taken from the global
        /// configuration object on each access, instead of holding one of its own.
        /// </summary>
        protected override IDBSession DbSession => Config.GetConfig().DbSession;

        /// <summary>
        /// The private setter leaves this assignable only from inside the controller;
        /// InitialTerminal fills it.
        /// </summary>
        public IRequestTerminal Terminal { get; private set; }

        protected override IRequestTerminal InitialTerminal(IApiService apiService)
        {
            // The null-coalescing assignment builds the terminal only on the first call and
            // returns the same instance afterwards. It is created with a null first argument, the
            // client info and the client IP of the current request.
            return Terminal ??= new RequestTerminal(null, GetClientInfo(), GetClientIp());
        }

        #region 授权应用，统一认证应用

        /// <summary>
        /// Endpoint published under the GetUnionApp route. It returns the union application
        /// resolved from the current HTTP context together with the request's authorization value,
        /// and the method body performs no session check.
        /// </summary>
        [HttpGetService("GetUnionApp", false, false, true, false)]
        public object Test([Service] IAccountAdapterService adapterService)
        {
            return new
            {
                App = adapterService.GetUnionApp(HttpContext),
                Authorization = GetRequestAuthorization()
            };
        }

        /// <summary>
        /// 当前应用授权给指定账户
        /// </summary>
        /// <remarks>
        /// 被授权的账户必须时统一认证账户
        /// </remarks>
        /// <param name="adapterService">自动注入的身份认证服务</param>
        /// <param name="accountService">自动注入的账户服务</param>
        /// <param name="unionAppId">接收授权的应用</param>
        /// <returns></returns>
        [HttpPostService("应用授权给账户", true, false, true, true)]
        public object AppAuthorize([Service] IAccountAdapterService adapterService,
            [Service] IAccountService accountService, string unionAppId)
        {
            // The caller's own application must be resolvable before any session or grant is
            // examined.
            var app = adapterService.GetUnionApp(HttpContext);
            if (app == null)
            {
                return LogError(ResultCode.CurrentAppNotExists, GetClientIp());
            }

            var session = GetSessionData<AccountSession>();
            if (session == null)
            {
                return LogError(ResultCode.NoSession, GetClientIp());
            }

            // The grant is looked up by OpenId alone. The next check then requires its UnionAppId
            // to equal the one stored in the session, so a grant belonging to another app is
            // refused with CurrentAppNoAuth.
            var appAuth = GetObject<AccountAppAuth>(obj =>
                obj.OpenId == session.OpenId);
            if (appAuth == null || appAuth.UnionAppId != session.UnionAppId)
            {
                return LogError(ResultCode.CurrentAppNoAuth, "UnionAppId:" + session.UnionAppId);
            }

            // The target application comes from the unionAppId argument, not from the request
            // context, so it can differ from the caller's app.
            var unionApp = adapterService.GetUnionApp(unionAppId);
            if (unionApp == null)
            {
                return LogError(ResultCode.CurrentAppNotExists, "UnionAppId:" + unionAppId);
            }

            // The account behind the caller's grant is handed to AccountAuthorize together with
            // the target app; a null result is reported as AppAuthorizeFailed.
            var account = GetObject<Models.Account>(appAuth.AccountId);
            var auth = accountService.AccountAuthorize(unionApp, account);
            if (auth == null)
            {
                return LogError(ResultCode.AppAuthorizeFailed);
            }
            // Only the identifying fields of the new grant are returned: its key, OpenId, target
            // app id and merchant id.
            return new
            {
                auth.Key,
                auth.OpenId,
                auth.UnionAppId,
                auth.MerchId
            };
        }

        
        #endregion

        #region 账户、登陆、会话相关接口

        /// <summary>
        /// 账号密码登录Session对象
        /// </summary>
        /// <remarks>
        /// 使用账号密码登陆，登陆成功创建Session对象并返回token，应用后续的接口访问都需要携带token进入回话认证。
        /// 返回账户账号名，应用可以显示登陆用户名DisplayName
        /// </remarks>
        /// <param name="userid">账户ID或账户登陆名</param>
        /// <param name="pwd">密码，MD5加密后的密文</param>
        /// <param name="adapterService">自动注入的身份认证服务</param>
        /// <param name="accountService">自动注入的账户服务</param>
        /// <param name="sessionService">自动注入的会话服务</param>
        /// <returns>
        /// Service
        /// </returns>
        [ArgumentRule("userid", "用户名", 3, 15, true)]
        [ArgumentRule("pwd", "密码", 6, 50, true)]
        [HttpPostService("账号密码的方式登录，登录成功并创建业务系统的会话对象（会话中存储业务的用户信息）")]
        public async Task<object> Login([Service] IAccountAdapterService adapterService,
            [Service] IAccountService accountService, [Service] IAccountSessionService sessionService,
            [FromForm] string userid, [FromForm] string pwd)
        {
            var app = adapterService.GetUnionApp(HttpContext);
            if (app == null)
            {
                return LogError(ResultCode.CurrentAppNotExists, GetClientIp());
            }

            // Accounts are matched on LoginName equal to userid; a missing match is logged with
            // the submitted value.
            var account = GetObject<Models.Account>(o => o.LoginName == userid);
            if (account == null)
                return LogError(ResultCode.AccountNotExists, userid);
            // A negative Status blocks login. Unlike the other failures here, this one returns an
            // error result without going through LogError.
            if (account.Status < 0)
            {
                return ErrorResult(ResultCode.AccountStatusError, userid);
            }

            // The password check is delegated to the account service, which receives the current
            // app as well as the account and the submitted pwd.
            if (!accountService.CheckPwd(app, account, pwd))
                return LogError(ResultCode.CheckAccountFail, GetClientIp());

            string msg = "验证通过";
            JsonObject json = new JsonObject();
            var clientInfo = GetClientInfo();
            // SignIn receives the app, the account, the fixed value 30 and the client info. The IP
            // passed is the one inside that client info, whereas the callback actions pass a
            // caller-supplied fromIp instead.
            var actionResult = await sessionService.SignIn(app, account, 30, clientInfo, clientInfo.ClientIp);
            if (!actionResult.Success)
            {
                // An empty failure message from SignIn is replaced by a generic unknown-error text
                // before logging.
                return LogError(ResultCode.LoginFailed, string.IsNullOrEmpty(actionResult.Message) ? "未知错误" : actionResult.Message, GetClientIp());
            }

            // A successful result without Data yields an empty token, which still appears in the
            // JSON body but is not written to a cookie below.
            var token = actionResult.Data == null ? "" : actionResult.Data.ObjectKey;

            // The XingMing entry carries the login name, which the remarks describe as the name
            // clients display.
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

            // The request's Authorization value, when present, is copied into the cookie named
            // Autorization.
            var authorization = Request.GetAuthorization();
            if (!string.IsNullOrEmpty(authorization))
            {
                Response.Cookies.Append("Autorization", authorization);
            }

            return new SuccessResult(json, msg);
        }

        

        /// <summary>
        /// 短信验证码登陆
        /// </summary>
        /// <remarks>
        /// 输入绑定的手机号和短信验证码进行登陆
        /// </remarks>
        /// <param name="mobile">登陆的手机号</param>
        /// <param name="code">短信验证码</param>
        /// <param name="adapterService">自动注入的身份认证服务</param>
        /// <returns></returns>
        [ArgumentRule("mobile", "手机号码", 11, 11, true)]
        [ArgumentRule("code", " 验证码", 6, 12, true)]
        [HttpPostService("手机号和验证码登陆(绑定手机后可用)")]
        public object LoginByMobileNo([Service] IAccountAdapterService adapterService,
            [FromForm] string mobile, [FromForm] string code)
        {
            return NotImplemented();
        }

        /// <summary>
        /// 会话验证
        /// </summary>
        /// <remarks>
        /// 成功表示会话已经打开，失败表示会话已经失效或者被异地登陆替换。
        /// token
        /// </remarks>
        /// <param name="token">会话令牌Key</param>
        /// <param name="adapterService"></param>
        /// <param name="sessionService"></param>
        /// <returns></returns>
        [ArgumentRule("token", "会话标识(token)", 3, 50, true)]
        [HttpPostService("{token}", "会话验证")]
        public object CheckSession([Service] IAccountAdapterService adapterService,
            [Service] IAccountSessionService sessionService, string token)
        {
            // Each failed check below only sets valid and msg. The single exit after the chain
            // logs and returns them, so an added check should follow the same pattern.
            string msg = ""; 
            bool valid = false;
            JsonObject json = new JsonObject();

            var app = adapterService.GetUnionApp(HttpContext);
            if (app == null)
            {
                return LogError(ResultCode.CurrentAppNotExists, GetClientIp());
            }
            string unappid = app.AppId;
            var session = sessionService.CheckAccessToken(app, token, GetClientInfo());
            // The checks run in order: token validity for this app and client, agreement with the
            // token carried by the request itself (read without failing when absent), session data
            // present in the context, a grant for the session's OpenId and this app, and finally
            // an existing account with non-negative Status.
            if (session == null)
            {
                valid = false;
                msg = string.Format("会话({0})失效，请重新登陆。", token);
            }
            else if (HttpContext.GetRequestToken("token", false) != token)
            {
                valid = false;
                msg = string.Format("会话({0})数据不一致，请重新登陆。", token);
            }
            else
            {
                // The session returned by CheckAccessToken is replaced by the session data
                // attached to the HTTP context, and the remaining checks use that one.
                session = HttpContext.GetSessionData<AccountSession>();
                if (session == null)
                {
                    valid = false;
                    msg = string.Format("会话({0})数据丢失，请重新登陆。", token);
                }
                else
                {
                    // Unlike AppAuthorize, this grant query filters on both OpenId and the current
                    // app's AppId in a single lookup.
                    AccountAppAuth appAuth =
                        GetObject<AccountAppAuth>(obj => obj.OpenId == session.OpenId && obj.UnionAppId == unappid);
                    if (appAuth == null)
                    {
                        valid = false;
                        msg = string.Format("会话({0})验证失败，应用未授权。", token);
                    }
                    else
                    {
                        var account = GetObject<Models.Account>(appAuth.AccountId);
                        if (account == null)
                        {
                            valid = false;
                            msg = string.Format("会话({0})验收失败，账户不存在。", token);
                        }
                        else if (account.Status < 0)
                        {
                            valid = false;
                            msg = string.Format("会话({0})验收失败，账户异常。", token);
                        }
                        else
                        {
                            valid = true;
                            json.Add("token", token);
                            // The display name prefers the session's NickName and falls back to
                            // LoginName, while the XingMing cookie below always uses LoginName.
                            json.Add("XingMing", string.IsNullOrEmpty(session.NickName) ? account.LoginName : session.NickName);

                            // Cookies are written the same way as in Login, so a validated session
                            // sets the token, name and authorization cookies again.
                            if (!string.IsNullOrEmpty(token))
                            {
                                Response.Cookies.Append("token", token);
                            }

                            if (!string.IsNullOrEmpty(account.LoginName))
                            {
                                Response.Cookies.Append("XingMing", account.LoginName);
                            }

                            var authorization = Request.GetAuthorization();
                            if (!string.IsNullOrEmpty(authorization))
                            {
                                Response.Cookies.Append("Autorization", authorization);
                            }
                        }
                    }
                }
            }

            // Failures are logged at info level rather than as errors before the error result is
            // returned.
            if (valid == false)
            {
                LogInfo(ResultCode.CheckSessionFailed,msg);
                return ErrorResult(ResultCode.CheckSessionFailed, msg);
            }

            // On success valid is true and msg is still empty, so the DataResult carries only the
            // token and name JSON.
            return new DataResult(valid, msg, json);
        }

        [HttpPostService("退出", true, false, true, true)]
        public object Logout([Service] IAccountSessionService sessionService,[Service] IAccountAdapterService adapterService)
        {
            var app = adapterService.GetUnionApp(HttpContext);
            if (app == null)
            {
                return LogError(ResultCode.CurrentAppNotExists, GetClientIp());
            }
            // The token comes from the request via GetAccessToken, not from a parameter. An empty
            // token, or one that no longer validates for this app and client, is refused before
            // SignOut is called.
            var token = GetAccessToken();
            if (string.IsNullOrEmpty(token) || sessionService.CheckAccessToken(app, token, GetClientInfo()) == null)
            {
                // The refusal uses code -1 and carries the referrer URL and the fixed code string
                // 0000 in its data.
                return new ErrorResult(-1, "非法请求", new { Refer = HttpContext.Request.GetUrlReferrer(), Code = "0000" });
            }
            // SignOut's result is not inspected. Afterwards only the token cookie is deleted; the
            // XingMing and Autorization cookies set at login are left in place.
            sessionService.SignOut(app, token, GetClientInfo());
            Response.Cookies.Delete("token");
            return new DataResult(true, "安全退出系统。", new { });
        }

        /// <summary>
        /// 修改登陆账户密码
        /// </summary>
        /// <remarks>
        /// 必须完成会话才能修改密码。
        /// </remarks>
        /// <param name="token">会话标识</param>
        /// <param name="oldPwd">原密码</param>
        /// <param name="newPwd">新密码</param>
        /// <returns></returns>
        [ArgumentRule("token", "会话标识(token)", 3, 50, true)]
        [HttpPostService("{token}", "修改密码", true)]
        public object ModifyPassword([Service] IAccountAdapterService adapterService,string oldPwd,string newPwd)
        {
            var app = adapterService.GetUnionApp(HttpContext);
            if (app == null)
            {
                return LogError(ResultCode.CurrentAppNotExists, GetClientIp());
            }
            var session = GetSessionData<AccountSession>();
            if (session == null)
            {
                return NoSessionRequest();
            }
            AccountAppAuth auth = GetObject<AccountAppAuth>(session.OpenId);

            return new { };
        }

        /// <summary>
        /// 设置账户邮箱地址
        /// </summary>
        /// <remarks>
        /// 邮件接收AccountKey.
        /// </remarks>
        /// <param name="email">邮箱地址</param>
        /// <param name="code">验证码</param>
        /// <param name="adapterService">自动注入的身份认证服务</param>
        /// <returns></returns>
        [ArgumentRule("email", "邮箱地址", 10, 200, true)]
        [ArgumentRule("code", "验证码", 1, 50, true)]
        [HttpPostService("设置账户邮箱", true, true)]
        public object SetEmailAddress([Service] IAccountAdapterService adapterService,
            [FromForm] string email, string code)
        {
            var app = adapterService.GetUnionApp(HttpContext);
            if (app == null)
            {
                return LogError(ResultCode.CurrentAppNotExists, GetClientIp());
            }
            var session = GetSessionData<AccountSession>();
            if (session == null)
            {
                return NoSessionRequest();
            }
            // This grant is fetched by passing the session OpenId as the object key, and its
            // AccountId is later used to load the account.
            AccountAppAuth auth = GetObject<AccountAppAuth>(session.OpenId);

            // 验证发送到该邮箱的验证码
            var captchaEntity = GetObject<AccountCaptcha>(p => p.User == email && p.UnionAppId == app.AppId && p.ExpiredTime > DateTime.Now.ToLongTimeStamp());
            // The captcha record must belong to this email and app and have an ExpiredTime later
            // than the current long timestamp. CheckCaptcha then verifies the submitted code with
            // its third argument set to true.
            if (captchaEntity == null || !GetService<IAccountService>().CheckCaptcha(captchaEntity, code, true))
                return LogError(ResultCode.CaptchaCodeCheckFailed, GetClientIp());

            // The loaded account gets the new email and is marked with the Modify state before
            // SaveObject is called.
            Models.Account account = GetObject<Models.Account>(auth.AccountId);
            account.Email = email;
            account.SetState(ObjectStateType.Modify);
            SaveObject(account);
            // Returns the account key, the new email and the merchant id.
            return new { account.Key, account.Email, account.MerchId };
        }

        /// <summary>
        /// 设置手机绑定
        /// </summary>
        /// <remarks>
        /// 通过短信验证后对手机进行绑定
        /// </remarks>
        /// <param name="adapterService"></param>
        /// <param name="telephoneNo"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        [ArgumentRule("code", "短信验证码", 4, 8, true)]
        [ArgumentRule("telephoneNo", "手机号", 5, 11, true)]
        [HttpPostService("绑定手机号(实名认证)", true)]
        public object SetTelephoneNo([Service] IAccountAdapterService adapterService, string telephoneNo,
            string code)
        {
            var app = adapterService.GetUnionApp(HttpContext);
            if (app == null)
            {
                return LogError(ResultCode.CurrentAppNotExists, GetClientIp());
            }
            var session = GetSessionData<AccountSession>();
            if (session == null)
            {
                return NoSessionRequest();
            }
            // Here the grant must match both the OpenId and the current app. A missing grant
            // returns CurrentAppNoAuth before the captcha is looked at.
            var auth = GetObject<AccountAppAuth>(obj => obj.OpenId == session.OpenId && obj.UnionAppId == app.AppId);
            if (auth == null)
            {
                return LogError(ResultCode.CurrentAppNoAuth, "UnionAppId:" + app.AppId);
            }
            // 验证发送到该手机号码的短信验证码
            var captchaEntity = GetObject<AccountCaptcha>(p => p.User == telephoneNo && p.UnionAppId == app.AppId && p.ExpiredTime > DateTime.Now.ToLongTimeStamp());
            // This applies the same captcha rule as the email binding, keyed on the phone number:
            // matching app, not expired, then CheckCaptcha with true.
            if (captchaEntity == null || !GetService<IAccountService>().CheckCaptcha(captchaEntity, code, true))
                return LogError(ResultCode.CaptchaCodeCheckFailed, GetClientIp());
            // Only Telephone changes; the response mirrors the email action with Telephone in
            // place of Email.
            Models.Account account = GetObject<Models.Account>(auth.AccountId);
            account.Telephone = telephoneNo;
            account.SetState(ObjectStateType.Modify);
            SaveObject(account);
            return new { account.Key, account.Telephone, account.MerchId };
        }

        #endregion

        #region 登录的回调业务

        /// <summary>
        /// 第三方用户授权登录业务系统
        /// </summary>
        /// <param name="code"></param>
        /// <param name="fromIp"></param>
        /// <param name="adapterService"></param>
        /// <param name="sessionService"></param>
        /// <returns></returns>
        [ArgumentRule("code", "加密code", 1, 2000, true)]
        [ArgumentRule("fromIp", "fromIp", 1, 100, true)]
        [HttpPostService("通过其他渠道用户授权登录后回调（登录业务系统）")]
        public async Task<object> LoginByOAuth2([Service] IAccountAdapterService adapterService,
            [Service] IAccountSessionService sessionService, string code, string fromIp)
        {
            // The session service decrypts the code into an object carrying UnionAppId and
            // AccountId. If decryption fails, the raw code is returned in the error result without
            // logging.
            var auth = sessionService.DecryptLoginCode(code);
            if (auth == null)
            {
                return ErrorResult(ResultCode.DecryptLoginCodeFailed, code);
            }

            // The app is taken from the decrypted code, not from the HTTP context as in Login, so
            // the callback's app is whatever the code names.
            var app = adapterService.GetUnionApp(auth.UnionAppId);
            if (app == null)
            {
                return LogError(ResultCode.CurrentAppNotExists, GetClientIp());
            }

            var account = GetObject<Models.Account>(auth.AccountId);
            if (account == null)
                return LogError(ResultCode.AccountNotExists, auth.AccountId.ToString());
            
            string msg = "验证通过";
            JsonObject json = new JsonObject();

            var clienInfo = GetClientInfo();
            // The IP stored with the session is the fromIp form value, while error logs below
            // still record this request's client IP.
            var actionResult = await sessionService.SignIn(app, account , 30, clienInfo, fromIp);
            if (!actionResult.Success)
            {
                return LogError(ResultCode.LoginFailed, actionResult.Message, GetClientIp());
            }
            var token = actionResult.Data == null ? "" : actionResult.Data.ObjectKey;
            json.Add("token", token);
            json.Add("XingMing", account.LoginName);
            // Unlike Login, all three cookies are appended without checking for empty values.
            Response.Cookies.Append("token", token);
            Response.Cookies.Append("XingMing", account.LoginName);
            Response.Cookies.Append("Autorization", Request.GetAuthorization());
            return new SuccessResult(json, msg);
        }

        /// <summary>
        /// 微信小程序登陆
        /// </summary>
        /// <param name="code">登陆Code</param>
        /// <param name="fromIp">来源ip</param>
        /// <param name="adapterService">账户适配服务</param>
        /// <param name="accountService">账户服务</param>
        /// <returns></returns>
        [ArgumentRule("code", "加密code", 1, 2000, true)]
        [ArgumentRule("fromIp", "fromIp", 1, 100, true)]
        [HttpPostService("微信小程序用户授权登录后回调（登录业务系统）")]
        public async Task<object> WxAppLoginCallback([Service] IAccountAdapterService adapterService,
            [Service] IAccountSessionService accountService, [FromForm] string code, [FromForm] string fromIp)
        {
            // Despite its parameter name, accountService is the session service; it decrypts the
            // code here and performs SignIn below.
            var auth = accountService.DecryptLoginCode(code);
            if (auth == null)
            {
                return ErrorResult(ResultCode.DecryptLoginCodeFailed, code);
            }

            var app = adapterService.GetUnionApp(auth.UnionAppId);
            if (app == null)
            {
                // An unknown app returns an error result holding the decrypted app id, without the
                // logging used in LoginByOAuth2.
                return ErrorResult(ResultCode.CurrentAppNotExists, auth.UnionAppId);
            }

            var account = GetObject<Models.Account>(auth.AccountId);
            if (account == null)
                return LogError(ResultCode.AccountNotExists, auth.AccountId.ToString());

            var signResult = await accountService.SignIn(app, account, 30, GetClientInfo(), fromIp);
            if (!signResult.Success)
            {
                return LogError(ResultCode.LoginFailed, signResult.Message, GetClientIp());
            }

            // No cookies are set. The token, WeChat OpenId and UnionId, account key and id go back
            // in the body, and Token is null when SignIn returned no Data.
            return new SuccessResult(new
                {
                    Token = signResult.Data?.ObjectKey,
                    account.WxOpenId,
                    account.WxUnionId,
                    account.Key,
                    account.Id
                }, "操作成功");
        }

        /// <summary>
        /// 微信开放平台扫码登陆
        /// </summary>
        /// <remarks>
        /// 处理网站应用扫码登陆回调
        /// </remarks>
        /// <param name="code">登陆Code</param>
        /// <param name="fromIp">来源ip</param>
        /// <param name="adapterService">账户适配服务</param>
        /// <param name="sessionService">账户服务</param>
        /// <returns></returns>
        [ArgumentRule("fromIp", "fromIp", 1, 100, false)]
        [ArgumentRule("code", "加密code", 10, 2000, true)]
        [HttpPostService("用户通过微信开放平台扫码登录后回调（登录业务系统）")]
        public async Task<object> WxWebLoginCallback([Service] IAccountAdapterService adapterService,
            [Service] IAccountSessionService sessionService, [FromForm] string code, [FromForm] string fromIp)
        {
            var auth = sessionService.DecryptLoginCode(code);
            if (auth == null)
            {
                return ErrorResult(ResultCode.DecryptLoginCodeFailed, code);
            }

            var app = adapterService.GetUnionApp(auth.UnionAppId);
            if (app == null)
            {
                return ErrorResult(ResultCode.CurrentAppNotExists, auth.UnionAppId);
            }

            var account = GetObject<Models.Account>(auth.AccountId);
            if (account == null)
                return LogError(ResultCode.AccountNotExists, auth.AccountId.ToString());

            var signResult = await sessionService.SignIn(app, account, 30, GetClientInfo(), fromIp);
            if (!signResult.Success)
            {
                return LogError(ResultCode.LoginFailed, signResult.Message, GetClientIp());
            }

            // Serializes the same fields that WxAppLoginCallback returns into a JSON string, which
            // is then embedded as a literal inside a script.
            string msg = Helpers.JsonHelper.GetJsonString(new
            {
                Token = signResult.Data?.ObjectKey,
                account.WxOpenId,
                account.WxUnionId,
                account.Key,
                account.Id
            });

            // The response is an HTML script that calls postMessage on the topmost window with
            // target origin *. This way a page hosting this response in a frame receives the login
            // result as a message event.
            return new WebApi.ViewResult("<script type=\"text/javascript\" lang=\"zh-cn\" language =\"javascript\"> top.postMessage(" + msg + ",\"*\")</script>");
        }

        /// <summary>
        /// 用户公众号登陆回调
        /// </summary>
        /// <remarks>
        /// 公众号扫码后回调，返回登陆用户的Token，code为响应的登陆Code
        /// </remarks>
        /// <param name="code"></param>
        /// <param name="fromIp"></param>
        /// <param name="state"></param>
        /// <param name="adapterService"></param>
        /// <param name="sessionService"></param>
        /// <returns></returns>
        [ArgumentRule("fromIp", "fromIp", 1, 100, false)]
        [ArgumentRule("code", "加密code", 10, 2000, true)]
        [ArgumentRule("state", "state", 1, 200, true)]
        [HttpPostService("用户通过微信公众号登录后回调（登录业务系统）")]
        public async Task<object> WxMpLoginCallback([Service] IAccountAdapterService adapterService,
            [Service] IAccountSessionService sessionService, [FromForm] string code, [FromForm] string state,
            [FromForm] string fromIp)
        {
            var auth = sessionService.DecryptLoginCode(code);
            if (auth == null)
            {
                return ErrorResult(ResultCode.DecryptLoginCodeFailed, code);
            }

            var app = adapterService.GetUnionApp(auth.UnionAppId);
            if (app == null)
            {
                return ErrorResult(ResultCode.CurrentAppNotExists, auth.UnionAppId);
            }

            var account = GetObject<Models.Account>(auth.AccountId);
            if (account == null)
                return LogError(ResultCode.AccountNotExists, auth.AccountId.ToString());


            // token and msg start empty. After the try block, an empty token means failure,
            // whether it came from an unsuccessful SignIn or from an exception.
            string token = "";
            string msg = "";

            // Only this callback catches SignIn exceptions. The exception message is kept for the
            // response and a SignInFailed entry is logged with fromIp, after which the LoginFailed
            // branch below returns.
            try
            {
                var signResult = await sessionService.SignIn(app, account, 30, GetClientInfo(), fromIp);
                if (signResult.Success)
                {
                    token = signResult.Data?.ObjectKey;
                }
                else
                {
                    msg = signResult.Message;
                }
            }
            catch (Exception e)
            {
                msg = e.Message;
                LogError(ResultCode.SignInFailed, e.Message, fromIp);
            }

            if (string.IsNullOrEmpty(token))
            {
                return LogError(ResultCode.LoginFailed, msg,GetClientIp());
            }

            // Success returns the bare anonymous object rather than a SuccessResult wrapper, with
            // the same fields as the mini-program callback.
            return new
            {
                Token = token,
                account.WxOpenId,
                account.WxUnionId,
                account.Key,
                account.Id
            };
        }

        #endregion
    }
}
