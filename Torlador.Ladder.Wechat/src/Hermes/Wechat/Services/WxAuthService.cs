/*
 * Exchanges a mini-program login code for a session through the jscode2session endpoint, and
 * decrypts user data that was encrypted with the session key, mapping the JSON of each into a
 * model. AESDecrypt takes the base64 SessionKey that GetSessionFromJsCode returns, so a decrypt
 * depends on an earlier session exchange. The service declares a singleton life scope, so one
 * instance serves every caller.
 */
using Torlador.Melbetro;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using Torlador.Melbetro.Web;
using Torlador.Ladder.Wechat.Core;
using Torlador.Ladder.Wechat.Models;
using System;
using System.IO;
using System.Security.Cryptography;

namespace Torlador.Hermes.Wechat.Services
{
    public class WxAuthService : BaseService, IAuthService
    {
        public override ServiceLifeScope LifeScope
        {
            get
            {
                return ServiceLifeScope.Sington;
            }
        }

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public WxAuthService() : base(false)
        {

        }

        /// <summary>
        /// The placeholders are filled in this order: {0} is the app id, {1} the app secret and {2}
        /// the login code; string.Format inserts them without URL encoding.
        /// </summary>
        public const string FormatUrlJscode2Session = "https://api.weixin.qq.com/sns/jscode2session?appid={0}&secret={1}&js_code={2}&grant_type=authorization_code";

        public WxSession GetSessionFromJsCode(string appId, string appKey, string code)
        {
            string url = WechatHosts.Url(string.Format(FormatUrlJscode2Session, appId, appKey, code));

            // Reading .Result blocks the calling thread until the GET completes; a failed request
            // surfaces from the task as an AggregateException.
            var result = HttpGetAsync(url).Result.Respone;

            var typeObject = JsonHelper.FormatJsonString(result);

            // Error replies and success replies both become a WxSession, so callers must check
            // ErrCode rather than expect an exception.
            return new WxSession
            {
                ErrCode = typeObject.Get<int>("errcode"),
                ErrMsg = typeObject.Get<string>("errmsg"),
                OpenId = typeObject.Get<string>("openid"),
                SessionKey = typeObject.Get<string>("session_key"),
                UnionId = typeObject.Get<string>("unionid"),
            };
        }

        /// <summary>
        /// Decrypts base64 ciphertext with AES in CBC mode with PKCS7 padding, using the
        /// base64-decoded session key and IV, then maps the plaintext JSON to VxUserInfo; returns
        /// null when no plaintext results.
        /// </summary>
        public VxUserInfo AESDecrypt(string encryptedDataStr, string sessionKey, string iv)
        {
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.KeySize = 128;
            rijndaelManaged.Padding = PaddingMode.PKCS7;
            rijndaelManaged.Mode = CipherMode.CBC;
            // Setting Key resizes the algorithm to the decoded key's length, replacing the 128
            // above, so the session key must decode to 16, 24 or 32 bytes; the IV must decode to
            // 16 bytes. Bad base64 or a bad size throws here, before the try below.
            rijndaelManaged.Key = Convert.FromBase64String(sessionKey);
            rijndaelManaged.IV = Convert.FromBase64String(iv);
            byte[] encryptedData = Convert.FromBase64String(encryptedDataStr);
            ICryptoTransform decryptor = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);

            string result = string.Empty;

            // The decryption runs in the lambda passed to Logger.InvokeInLog and writes result
            // through the closure; a padding or key error is caught and logged, leaving result
            // empty.
            Logger.InvokeInLog((logService) =>
            {
                try
                {
                    using (MemoryStream msDecrypt = new MemoryStream(encryptedData))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                result = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logService.Error("微信小程序授权解密失败：" + ex.Message, "System", "999", Melbetro.Exception.OperationType.Read, Melbetro.Log.LogSourceType.System);
                    return null;
                }

                return null;
            });

            // An empty result means decryption failed or yielded nothing, so the method returns
            // null instead of an empty user.
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }

            var typeObject = JsonHelper.FormatJsonString(result);

            // SessionKey is copied from the argument, not from the plaintext; profile and phone
            // keys share one mapping, and any key missing from the JSON gets whatever Get returns
            // for it.
            return new VxUserInfo
            {
                SessionKey = sessionKey,

                AvatarUrl = typeObject.Get<string>("avatarUrl"),
                Country = typeObject.Get<string>("country"),
                Province = typeObject.Get<string>("province"),
                City = typeObject.Get<string>("city"),
                Language = typeObject.Get<string>("language"),
                Gender = typeObject.Get<string>("gender"),
                NickName = typeObject.Get<string>("nickName"),
                OpentId = typeObject.Get<string>("openId"),

                PhoneNumber = typeObject.Get<string>("phoneNumber"),
                PurePhoneNumber = typeObject.Get<string>("purePhoneNumber"),
                CountryCode = typeObject.Get<string>("countryCode"),

            };
        }
    }
}
