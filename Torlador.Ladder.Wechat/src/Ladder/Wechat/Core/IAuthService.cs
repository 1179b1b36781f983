using System.Security.Cryptography;

using Torlador.Melbetro.Core;
using Torlador.Ladder.Wechat.Models;

namespace Torlador.Ladder.Wechat.Core
{
    /// <summary>
    /// Login and user-data decryption for WeChat. Every method takes the app credentials or the
    /// session key as arguments instead of reading them from a stored config.
    /// </summary>
    public interface IAuthService : IService
    {
        /// <summary>
        /// 微信登录
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="appKey"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        WxSession GetSessionFromJsCode(string appId, string appKey, string code);

        /// <summary>
        /// 接口加密用户数据信息解密
        /// </summary>
        /// <param name="encryptedDataStr"></param>
        /// <param name="sessionKey"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        VxUserInfo AESDecrypt(string encryptedDataStr, string sessionKey, string iv);
    }
}
