using System;
using System.Runtime.Serialization;

namespace Torlador.Melbetro.WebApi
{
    /// <summary>
    /// 公钥信息
    /// </summary>
    [Serializable]
    public class KeyInfo
    {
        /// <summary>
        /// 公钥值
        /// </summary>
        [DataMember(Name = "key")]
        public string Key { get; set; }
        /// <summary>
        /// 公钥格式
        /// </summary>
        [DataMember(Name = "format")]
        public string Format { get; set; }
        /// <summary>
        /// 有效时间
        /// </summary>
        [DataMember(Name = "expireAt")]
        public long ExpireAt { get; set; }
        /// <summary>
        /// 本次网络请求密钥对应终结点
        /// </summary>
        [DataMember(Name = "endpoint")]
        public string Endpoint { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="format"></param>
        /// <param name="expireAt"></param>
        /// <param name="endpoint"></param>
        private KeyInfo(string key = "", string format = "", long expireAt = 0, string endpoint = "")
        {
            // The constructor is private, so instances come only from the four factory methods.
            this.Key = key;
            this.Format = format;
            this.ExpireAt = expireAt;
            Endpoint = endpoint;
        }
        /// <summary>
        /// 无
        /// </summary>
        /// <returns></returns>
        public static KeyInfo NoRequestPublicKey()
        {
            return new KeyInfo("", "", 0, "");
        }
        /// <summary>
        /// 有
        /// </summary>
        /// <param name="key"></param>
        /// <param name="format"></param>
        /// <param name="expireAt"></param>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        public static KeyInfo HasRequestPublicKey(string key, string format, long expireAt, string endpoint)
        {
            return new KeyInfo(key, format, expireAt, endpoint);
        }
        /// <summary>
        /// 无
        /// </summary>
        /// <returns></returns>
        public static KeyInfo NoResponePublicKey(bool requiredKey)
        {
            if (requiredKey)
            {
                // When a key is required but none exists, a fresh random GUID stands in as the
                // key, with no format, expiry or endpoint.
                return new KeyInfo(Guid.NewGuid().ToString(), "", 0, "");
            }
            else
            {
                // Otherwise every field is empty and the expiry is zero.
                return new KeyInfo("", "", 0, "");
            }
        }
        /// <summary>
        /// 有
        /// </summary>
        /// <param name="key"></param>
        /// <param name="format"></param>
        /// <param name="expireAt"></param>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        public static KeyInfo HasResponePublicKey(string key, string format, long expireAt, string endpoint)
        {
            return new KeyInfo(key, format, expireAt, endpoint);
        }

    }
}
