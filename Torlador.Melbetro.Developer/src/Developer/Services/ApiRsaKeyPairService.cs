/*
 * Manages RSA key pairs bound to a requesting host address and a usage type, stored through the
 * base object store with expiry timestamps fifteen days ahead. GetRsaKeyPair reuses an unexpired
 * server-generated pair or creates and saves one via IEncryptService, and RequestDecrypt relies on
 * it to decrypt incoming data with the stored private key. Client-uploaded public keys are saved
 * as PostFormData pairs tied to a host key, and GetEncryptedPublicKey returns an altered copy of a
 * pair's public key. The expired-object methods list or delete pairs per usage type.
 */
using System;
using System.Threading.Tasks;

using System.Linq.Expressions;

using Torlador.Melbetro.Core;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.ORM.BizModel;


using Microsoft.AspNetCore.Http;

using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.Containers;

using Torlador.Melbetro.WebApi.Action;
using Torlador.Melbetro.WebApi.Security;
using Torlador.Melbetro.Developer.Models;

namespace Torlador.Melbetro.Developer.Services
{
    using Exception = System.Exception;
    /// <summary>
    /// 后台基础功能的实现
    /// </summary>
    internal class ApiRsaKeyPairService: BizBaseService, IApiRsaKeyPairService
    {
        public ApiRsaKeyPairService() : base(false) { }

        public override ServiceLifeScope LifeScope
        {
            get { return ServiceLifeScope.Default; }
        }

        protected override IDBSession DbSession
        {
            // As in the other services, the session comes from Config, so InitialConfig must run
            // before any key lookup.
            get { return Config.GetConfig().DbSession; }
        }

        public IApiRsaKeyPair GetRsaKeyPair(string requestHostAddress, ApiRsaKeyUsageType usageType = ApiRsaKeyUsageType.SendDataWithoutOtp, PrivateKeyFormat privateKeyFormat = PrivateKeyFormat.Pem, PublicKeyFormat publicKeyFormat = PublicKeyFormat.Pem, int keySize = 2048)
        {
            if (string.IsNullOrEmpty(requestHostAddress))
            {
                throw new ArgumentNullException("requestHostAddress");
            }

            //先查找可用的
            ApiRsaKeyPair kp = GetObject<ApiRsaKeyPair>(null,
                p => p.BindDomainName == requestHostAddress 
                && (p.ForClientHostKey == null || p.ForClientHostKey == "")
                && p.UsageType == usageType
                && p.ExpireAt > DateTime.Now.ToLongTimeStamp());
            
            // The lookup above only accepts pairs with no ForClientHostKey, so uploaded client
            // keys are never returned here. When none is found, a new pair is generated and
            // inserted.
            if (kp == null)
            {
                RSAKeyPair keypair = ServicesContainer.GetService<IEncryptService>()
                    .GeneratRASKeyPair(keySize, privateKeyFormat, publicKeyFormat);

                // Padding and hash follow the private key format: Xml gives OAEP with SHA256
                // padding and SHA256 hashing, while Pem or any other format gives PKCS1 with MD5.
                // The pair expires fifteen days from now, after which the next call creates a
                // fresh one.
                kp = new ApiRsaKeyPair()
                {
                    BindDomainName = requestHostAddress,

                    UsageType = usageType,

                    PublicKey = keypair.PublicKey,
                    PublicKeyFormat = keypair.PublicKeyFormat,

                    PrivateKey = keypair.PrivateKey,
                    PrivateKeyFormat = keypair.PrivateKeyFormat,
                    ModulusLength = keypair.ModulusLength,

                    PaddingMode = (privateKeyFormat == PrivateKeyFormat.Xml) ? RSAPaddingMode.OaepSHA256 : RSAPaddingMode.PKCS1,
                    HashAlgorithmName = (privateKeyFormat == PrivateKeyFormat.Xml) ? RSAHashAlgorithmType.SHA256 : RSAHashAlgorithmType.MD5,

                    ForClientHostKey = "",
                    ExpireAt = DateTime.Now.AddDays(15).ToLongTimeStamp()
                };

                kp.SetState(ObjectStateType.Create);
                SaveObject(null, kp, true);
            }

            return kp;
        }

        public IApiRsaKeyPair GetRsaKeyPairByKey(string key)
        {
            return GetObject<ApiRsaKeyPair>(null, key);
        }


        /// <summary>
        /// Null arguments are compared as empty strings, which matches pairs saved by GetRsaKeyPair
        /// with an empty ForClientHostKey.
        /// </summary>
        public IApiRsaKeyPair GetRsaKeyPairByHostKey(string requestHostAddress, string hostKey, ApiRsaKeyUsageType usageType)
        {
            //先查找可用的
            return GetObject<ApiRsaKeyPair>(null, 
                p => p.BindDomainName == (requestHostAddress??"") 
                && p.ForClientHostKey == (hostKey??"")
                && p.UsageType == usageType
                && p.ExpireAt > DateTime.Now.ToLongTimeStamp());
        }

        public string GetEncryptedPublicKey(string hostKey, IApiRsaKeyPair keyPair)
        {
            //修改 EncryptedPublicKey 让客户端使用时对应不上

            if (string.IsNullOrEmpty(hostKey))
            {
                throw new ArgumentNullException("hostKey");
            }

            string publiKey = keyPair.PublicKey;

            //查找 hostKey中的 字符是否在 publiKey 中存在
            int p = 0;
            // Scans hostKey two characters at a time, starting at index 0, for the first pair that
            // occurs in the public key; a hostKey shorter than two characters makes this Substring
            // throw.
            string finder = hostKey.Substring(p,2);
            int pos = publiKey.IndexOf(finder);
            int maxPos = hostKey.Length - 2;
            // The loop stops at the first pair found or after trying the last pair at index Length
            // - 2. For example, hostKey "abcd" with only "cd" in the key tries "ab", then "bc",
            // then finds "cd".
            while ((pos < 0)&&(p<maxPos))
            {
                p++;
                finder = hostKey.Substring(p, 2);
                pos = publiKey.IndexOf(finder);
            }

            // The two characters right after the found pair are each raised by one code unit, so
            // "cdAx" becomes "cdBy"; the 20-character margin keeps both indices inside the string.
            // When no pair matches, pos stays -1, which also passes this test, so the characters
            // at indices 1 and 2 change instead.
            if (pos < (publiKey.Length - 20))
            {
                //在此位置偏移
                publiKey = publiKey.Substring(0, pos + finder.Length)
                    + ((char)(publiKey[pos + finder.Length] + 1)).ToString()
                    + ((char)(publiKey[pos + finder.Length + 1] + 1)).ToString()
                    + publiKey.Substring(pos + finder.Length+2);
            }

            return publiKey;
        }

        public IApiRsaKeyPair SaveUploadPublicKey(string requestHostAddress, string hostKey, string fileContent)
        {
            //先查找可用的
            ApiRsaKeyPair kp = GetObject<ApiRsaKeyPair>(null, 
                p => p.BindDomainName == requestHostAddress
                && p.ForClientHostKey == hostKey
                && p.UsageType == ApiRsaKeyUsageType.PostFormData
                && p.ExpireAt > DateTime.Now.ToLongTimeStamp());

            // A matching unexpired pair is renewed for fifteen days and marked for update.
            // Otherwise a new pair with an empty private key is created, so these records hold
            // only the client's public key.
            if (kp == null)
            {
                kp = new ApiRsaKeyPair()
                {
                    BindDomainName = requestHostAddress,

                    UsageType = ApiRsaKeyUsageType.PostFormData,

                    PrivateKey = "",

                    ForClientHostKey = hostKey,
                    ExpireAt = DateTime.Now.AddDays(15).ToLongTimeStamp()
                };

                kp.SetState(ObjectStateType.Create);
            }
            else
            {
                kp.ExpireAt = DateTime.Now.AddDays(15).ToLongTimeStamp();
                kp.SetState(ObjectStateType.Update);
            }

            // In both cases the uploaded content replaces the public key as given and is labelled
            // Pem.
            kp.PublicKey = fileContent;
            kp.PublicKeyFormat = PublicKeyFormat.Pem;
            SaveObject(null, kp, true);

            return kp;
        }

        /// <summary>
        /// 获取过期的对象列表
        /// </summary>
        /// <param name="usageType">要获取的秘钥类型</param>
        /// <returns></returns>
        public IApiRsaKeyPair[] GetExpiredObjects(ApiRsaKeyUsageType usageType)
        {
            // Lists pairs whose expiry is already past, while RemoveExpiredObjects deletes only
            // those past it by more than a day.
            var objs = GetObjects<ApiRsaKeyPair>(null
                , p=> p.ExpireAt < DateTime.Now.ToLongTimeStamp() && p.UsageType == usageType
                , null);

            return objs;
        }

        /// <summary>
        /// 移除过期的对象列表(要按自己的设计用范围或者类型）
        /// </summary>
        /// <param name="usageType">要移除的秘钥类型</param>
        public int RemoveExpiredObjects(ApiRsaKeyUsageType usageType)
        {
            int ret = 0;
            try
            {
                // Deletes through a database operator in one statement rather than object by
                // object. The cutoff is one day before now, so a pair expired for only a few hours
                // is kept. Any exception is caught and discarded.
                GetDBOperator<ApiRsaKeyPair>("",null,true)
                    .Delete()
                    .Where(p => p.ExpireAt < DateTime.Now.AddDays(-1).ToLongTimeStamp() && p.UsageType == usageType)
                    .Execute<int>();

                //修正，防止前后端对应的秘钥被删除
            }
            catch (System.Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// 将请求的内容解密成字符串
        /// </summary>
        /// <param name="requestHostAddress">请求的域名</param>
        /// <param name="requestData">请求的数据</param>
        /// <param name="rsakey">请求数据使用的 ApiRsaKeyPair</param>
        /// <returns>解密出来的数据</returns>
        public string RequestDecrypt(string requestHostAddress, string requestData, string rsakey)
        {
            if (string.IsNullOrEmpty(requestHostAddress))
            {
                throw new ArgumentNullException("requestHostAddress");
            }

            IApiRsaKeyPair kp = null;

            //优先使用请求指定的方式
            if (string.IsNullOrEmpty(rsakey) == false)
            {
                // rsakey is used as the object key of a stored pair, as in GetRsaKeyPairByKey.
                kp = GetObject<ApiRsaKeyPair>(null, rsakey);
            }

            //如果没有使用指定的，看有没有新创建的
            if (kp == null)
            {
                // Falls back to the host's server pair with default settings, which GetRsaKeyPair
                // creates when missing, so a decrypt call may save a new pair.
                kp = GetRsaKeyPair(requestHostAddress, ApiRsaKeyUsageType.SendDataWithoutOtp, PrivateKeyFormat.Pem, PublicKeyFormat.Pem, 2048);
            }

            if (kp != null)
            {
                IEncryptService enService = GetService<IEncryptService>();

                string org = requestData;

                try
                {
                    // If decryption throws, the exception is discarded and the original
                    // requestData is returned unchanged.
                    org = enService.RsaDecrypt(requestData
                        , kp.PrivateKey
                        , kp.PrivateKeyFormat, kp.PaddingMode, kp.HashAlgorithmName);
                }
                catch (Exception)
                {
                }

                return org;
            }

            return requestData;
        }

        /// <summary>
        /// 响应内容的秘钥加密处理（目前暂不开发）
        /// </summary>
        /// <param name="context">请求上下文</param>
        /// <param name="responeData">请求数据</param>
        /// <returns></returns>
        public async Task<string> ResponeEncryptAsync(HttpContext context, string responeData)
        {
            //目前暂时不开发
            return responeData;
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new NotImplementedException();
        }
    }
}
