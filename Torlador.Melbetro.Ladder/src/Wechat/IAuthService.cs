using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// Signs in mini-program users with the configured app id and key.
    /// </summary>
    public interface IAuthService : IService
    {
        string AppId { get; }
        string AppKey { get; }

        /// <summary>
        /// 获得Session 所包含的Key和sessionKey
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        Session GetSessionFromJsCode(string code);
        /// <summary>
        /// Overload for signing in under an app other than the configured one.
        /// </summary>
        Session GetSessionFromJsCode(string appId,string appKey, string code);

        /// <summary>
        /// 返回登录信息 
        /// </summary>
        /// <param name="encryptedDataStr"></param>
        /// <param name="sessionKey"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        UserInfo AESDecrypt(string encryptedDataStr, string sessionKey, string iv);
    }
}
