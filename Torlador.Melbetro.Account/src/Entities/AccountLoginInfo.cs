/*
 * Holds the key, merchant key, union app id and open id of one login as a serializable value
 * object whose string properties start empty rather than null.
 */
using Torlador.Melbetro.Account.Core;

namespace Torlador.Melbetro.Account.Entities
{
    [Serializable]
    class AccountLoginInfo : IAccountLoginInfo
    {
        /// <summary>
        /// KEY
        /// </summary>
        public string Key { get; set; } = "";
        /// <summary>
        /// 使用的商户秘钥
        /// </summary>
        public string MerchKey { get; set; }= "";
        /// <summary>
        /// 使用的程序加密KEY
        /// </summary>
        public string UnionAppId { get; set; } = "";
        /// <summary>
        /// 程序开发平台的OPENID
        /// </summary>
        public string OpenId { get; set; }= "";

        public AccountLoginInfo() { }
        /// <summary>
        /// Copies the four values as given, so passing null replaces the empty defaults.
        /// </summary>
        public AccountLoginInfo(string key, string merchKey, string unionAppId, string openId)
        {
            this.Key = key;
            this.MerchKey = merchKey;
            this.UnionAppId = unionAppId;
            this.OpenId = openId;
        }
    }
}
