/*
 * Public entry point for account work. It creates accounts from a login name and password, a
 * WeChat id pair, a phone number or an email, and looks them up by key or by login name within a
 * merchant. It also issues login codes and image captchas, authorizes an account for a client app,
 * and builds sessions. Each creating and authorizing method takes the calling client app, which
 * GetClientAppAsync returns from either an HTTP context or an app id.
 */
using Microsoft.AspNetCore.Http.Features;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Session;

namespace Torlador.Melbetro.Account.Core
{
    public interface IAccountAdapterService : IService
    {
        IAccount NewAccount(IRequestClientApp unapp, string loginName, string pwd);
        IAccount NewAccountFromWechat(IRequestClientApp unapp, string wxOpenId, string wxUnionId);
        IAccount NewAccountFromTelephone(IRequestClientApp unapp, string teleponeNo);
        IAccount NewAccountFromEmail(IRequestClientApp unapp, string email);
        IAccount GetAccount(string key);
        IAccount GetAccount(string loginName, string merchKey);
        string GenerateLoginCode(IAccountAppAuth appAuth);
        /// <summary>
        /// Width, height and font size default to 120, 40 and 24, and the result is returned as raw
        /// bytes.
        /// </summary>
        byte[] GenerateImageCaptcha(string code,int width = 120, int height = 40, int fontSize = 24);

        IAccountAppAuth AccountAuthorize(IRequestClientApp unapp, IAccount account);

        IAccountAppAuth GetAccountAuth(IRequestClientApp unapp, IAccount account);

        IWxUserLoginInfo DecryptWxUserCode(string code);

        Task<IRequestClientApp> GetClientAppAsync(HttpContext context);
        Task<IRequestClientApp> GetClientAppAsync(string unionAppId);
        Task<ActionExecuteResult<IAccountSession>> CreateAccountSessionForBiz(IAccountAppAuth account,SessionType type);

        JsonObject DecryptAuthorizationCode(string code);
    }

}
