/*
 * Turns a mini program login code into session data by filling the jscode2session URL with app id,
 * secret and code, blocking on an HTTP GET and copying the JSON reply into a Session. AESDecrypt
 * then takes the encrypted user data, along with the session key from that login and an iv, and
 * decrypts it with AES in CBC mode with PKCS7 padding, mapping the resulting JSON onto a UserInfo.
 * The only state kept is AppId and AppKey. Only the two-argument constructor sets them, and the
 * short GetSessionFromJsCode overload reads them.
 */
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.Log;
using System.IO;
using System.Security.Cryptography;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// Login and user-data decryption for the mini program, using the app id and key given at
    /// construction or per call.
    /// </summary>
    public class AuthService : BaseService, IAuthService
    {
        /// <summary>
        /// string.Format fills {0} with the app id, {1} with the key and {2} with the login code,
        /// and none of them are URL-encoded.
        /// </summary>
        public const string FormatUrlJscode2Session = "https://api.weixin.qq.com/sns/jscode2session?appid={0}&secret={1}&js_code={2}&grant_type=authorization_code";

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Session;

        public string AppId { get; private set; }
        public string AppKey { get; private set; }
        /// <summary>
        /// AppId and AppKey stay null here, so callers need the three-argument
        /// GetSessionFromJsCode.
        /// </summary>
        public AuthService() : base(false)
        {

        }
        public AuthService(string appId, string appKey):base(false)
        {
            AppId = appId;
            AppKey = appKey;
        }
        /// <summary>
        /// 通过code获取openId
        /// </summary>
        public Session GetSessionFromJsCode(string code)
        {
            return GetSessionFromJsCode(AppId, AppKey, code);
        }
        /// <summary>
        /// 通过code获取openId
        /// </summary>
        public Session GetSessionFromJsCode(string appId, string appKey, string code)
        {
            string url = string.Format(FormatUrlJscode2Session, appId, appKey, code);
            // Reading .Result blocks the calling thread until the GET completes.
            var res = HttpGetAsync(url).Result.Respone;
            JsonObject obj = JsonHelper.FormatJsonString(res);

            // errcode and errmsg are copied along with openid, and nothing is thrown for a failed
            // login, so callers must check ErrCode themselves.
            return new Session()
            {
                ErrCode = obj.Get<int>("errcode"),
                ErrMsg = obj.Get<string>("errmsg"),
                OpenId = obj.Get<string>("openid"),
                SessionKey = obj.Get<string>("session_key"),
                UnionId = obj.Get<string>("unionid")
            };
        }
        /// <summary>
        /// AES解密
        /// 通过openId和加密信息解密
        /// </summary>
        public UserInfo AESDecrypt(string encryptedDataStr, string sessionKey, string iv)
        {
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.KeySize = 128;
            rijndaelManaged.Padding = PaddingMode.PKCS7;
            // Mode and padding must be set before CreateDecryptor below, which builds the
            // transform from the current settings.
            rijndaelManaged.Mode = CipherMode.CBC;
            // Base64 decoding runs outside the try block, so malformed sessionKey, iv or data
            // strings throw to the caller instead of returning null.
            rijndaelManaged.Key = System.Convert.FromBase64String(sessionKey);
            rijndaelManaged.IV = System.Convert.FromBase64String(iv);

            byte[] encryptedData = System.Convert.FromBase64String(encryptedDataStr);
            ICryptoTransform transform = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);

            string result = "";

            // Decrypt errors are logged and leave result empty; that empty result is what produces
            // the null return below.
            {
                try
                {
                    using (MemoryStream memoryStream = new MemoryStream(encryptedData))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                            {
                                // With no encoding given, StreamReader decodes the plaintext as
                                // UTF-8. A padding failure from a wrong key or iv throws here and
                                // is caught below.
                                result = streamReader.ReadToEnd();
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    LogError(Log.LogLevel.Error, "微信小程序授权解密失败：" + ex.Message);
                }
            }

            if (string.IsNullOrEmpty(result))
            {
                return null;
            }

            // This parse is outside the try above, so malformed decrypted text is not caught here.
            JsonObject userInfoObj = JsonHelper.FormatJsonString(result);

            // The same type carries both profile and phone payloads; fields missing from the
            // decrypted JSON stay unset.
            UserInfo userInfo = new UserInfo()
            {
                SessionKey = sessionKey,
                AvatarUrl = userInfoObj.Get<string>("avatarUrl"),
                Country = userInfoObj.Get<string>("country"),
                Province = userInfoObj.Get<string>("province"),
                City = userInfoObj.Get<string>("city"),
                Language = userInfoObj.Get<string>("language"),
                Gender = userInfoObj.Get<string>("gender"),
                NickName = userInfoObj.Get<string>("nickName"),
                OpentId = userInfoObj.Get<string>("openId"),
                PhoneNumber = userInfoObj.Get<string>("phoneNumber"),
                PurePhoneNumber = userInfoObj.Get<string>("purePhoneNumber"),
                CountryCode = userInfoObj.Get<string>("countryCode")
            };

            return userInfo;
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            return null;
        }
    }
}
