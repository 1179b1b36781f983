using System;
namespace Torlador.Hermes.Wechat.Services
{
    /// <summary>
    /// Token data as returned by the token endpoint; ExpiresAt is local time.
    /// </summary>
    public class AccessToken
    {
        /// <summary>
        /// 凭证
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// 过期时长
        /// </summary>
        public int ExpiresIn { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        public System.DateTime ExpiresAt { get; set; }
    }
}
