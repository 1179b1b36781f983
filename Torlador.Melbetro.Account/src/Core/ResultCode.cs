/*
 * Result and log codes for account and session failures. Each carries a Chinese message template
 * whose {0} and {1} placeholders take values from the caller, such as a token, an IP or an
 * exception message. Codes 1 to 15 cover sessions and logins, 777 covers session checks, and codes
 * from 1000 upward cover app, account and captcha checks.
 */
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Account.Core
{
    internal enum ResultCode
    {
        /// <summary>
        /// Start and End carry no message, and End sits one above the highest real code, 1016.
        /// </summary>
        Start = 0,
        [Text("会话数据丢失(来自IP:{0})")]
        NoSession = 1,
        [Text("会话不存在|token:{0}")]
        SessionNotExists = 2,
        [Text("获取会话中账户数据为空|token:{0}")]
        SessionAccountIsNull = 3,
        [Text("Session中OpenId为空|token:{0}")]
        SessionOpenIdIsNull = 4,
        [Text("Session中AppId为空|token:{0}")]
        SessionAppIdIsNull = 5,
        [Text("Session已过期|token:{0}")]
        SessionHasExpired = 6,
        [Text("应用未授权|{0}")]
        AppNoAuth = 7,
        [Text("创建会话失败|{0}")]
        CreateSessionFailed = 8,
        [Text("创建Session失败｜没有找到应用(UnionAppId:{0})和账户(AccountId:{1})的授权信息")]
        AppNotAuthorized = 9,
        /// <summary>
        /// The five LoginFailed variants and SignInFailed share one template, so only the enum
        /// value tells them apart.
        /// </summary>
        [Text("登录失败|{0}，来自Ip:{1}")]
        LoginFailed = 10,
        [Text("登录失败|{0}，来自Ip:{1}")]
        LoginFailedByOAuth2 = 11,
        [Text("登录失败|{0}，来自Ip:{1}")]
        LoginFailedByWxApp = 12,
        [Text("登录失败|{0}，来自Ip:{1}")]
        LoginFailedByWxMp = 13,
        [Text("登录失败|{0}，来自Ip:{1}")]
        LoginFailedByWxWeb = 14,
        [Text("登录失败|{0}，来自Ip:{1}")]
        SignInFailed = 15,

        [Text("会话验证失败|{0}")]
        CheckSessionFailed = 777,
        [Text("应用不存在|{0}")]
        CurrentAppNotExists = 1000,
        [Text("应用未授权|{0}")]
        CurrentAppNoAuth = 1001,
        [Text("应用检查失败|{0}")]
        AppCheckFailed = 1002,
        [Text("应用授权失败|{0}")]
        AppAuthorizeFailed = 1003,
        [Text("用户{0}不存在。")]
        AccountNotExists = 1004,
        [Text("用户{0}访问受限。")]
        AccountStatusError = 1005,
        [Text("非法登录。")]
        IllegalLogin = 1006,
        [Text("用户名不允许为空")]
        UserIdIsNull = 1007,
        [Text("密码不允许为空")]
        PasswordIsNull = 1008,
        [Text("验证码不允许为空")]
        CaptchaIsNull = 1009,
        [Text("存在未失效的验证码")]
        CaptchaExists = 1010,
        /// <summary>
        /// This template puts a CRLF line break before the IP.
        /// </summary>
        [Text("登陆失败|用户名或密码错误。\r\n(来自IP:{0})")]
        CheckAccountFailed = 1011,
        [Text("调用适配方法发生异常|方法：{0}。\r\n异常信息:{1}")]
        CallAdapterMethodError = 1012,
        [Text("验证码错误。")]
        CaptchaCodeCheckFailed = 1013,
        [Text("解密UserCode失败|Code:{0}\r\nKey:{1}")]
        DecryptUserCodeFailed = 1014,
        [Text("解密LoginCode失败|Code:{0}")]
        DecryptLoginCodeFailed = 1015,
        /// <summary>
        /// Its template writes a watched variable as {0}={1}, which serves diagnostics rather than
        /// reporting a failure.
        /// </summary>
        [Text("变量监控|{0}={1}")]
        DebugWatchValue = 1016,
        End = 1017,
    }
}
