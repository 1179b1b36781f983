/*
 * Internal session handling. It decodes WeChat user codes, creates sessions for an account under a
 * client app, signs in with a minutes value, validates access tokens and signs out.
 * GenerateLoginCode and DecryptLoginCode form a pair: the first turns an app grant into a code,
 * and the second turns such a code back into an AccountAppAuth.
 */
using Torlador.Melbetro.Account.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.WebApi.Core;
using Torlador.Melbetro.WebApi.Session;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Account.Core
{
    internal interface IAccountSessionService:IService
    {
        IWxUserLoginInfo DecryptWxUserCode(string code);
        string GenerateLoginCode(IAccountAppAuth appAuth);
        AccountAppAuth DecryptLoginCode(string code);
        Task<ActionExecuteResult<IAccountSession>> CreateAccountSession(IRequestClientApp unapp, IAccount account,SessionType type, IRequestClientInfo clientInfo, string fromIp, string browersId);

        Task<ActionExecuteResult<ISession>> SignIn(IRequestClientApp unapp, IAccount account,SessionType type, int minutes, IRequestClientInfo clientInfo, string fromIp,string browersId);

        IAccountSession CheckAccessToken(IRequestClientApp unapp, string accessToken, IRequestClientInfo clientInfo);

        void SignOut(IRequestClientApp unapp, string token, IRequestClientInfo clientInfo);
    }
}
