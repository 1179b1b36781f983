/*
 * Declares an IService for authorization codes: Basic encryption of one or more strings or of a
 * string appended to another, Bearer encryption of key/value pairs, and Decrypt back to a
 * JsonObject.
 */
using System.Collections.Generic;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.WebApi.Core
{
    /// <summary>
    /// 授权码服务，包含用户身份信息，请求授权对象信息
    /// </summary>
    public interface IAuthorizationCodeService : IService
    {
         string EncryptAppendByBasic(string currentString , string appendString);
         string EncryptByBasic(params string[] values);
        /// <summary>
        /// 将传入的对象进行json序列化后加密，返回授权码
        /// </summary>
        string EncryptByBearer(params KeyValuePair<string,object>[] values);
        /// <summary>
        /// 解密授权码
        /// </summary>
        JsonObject Decrypt(string code);
    }
}
