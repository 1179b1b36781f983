using System;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// Token returned by the credential endpoint, with its lifetime and the local time at which it
    /// expires.
    /// </summary>
    public class AccessToken
    {
        /// <summary>
        /// 获取到的凭证
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 凭证有效时间，单位：秒。目前是7200秒之内的值
        /// </summary>
        public int ExpiresIn { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpiresAt { get; set; }
    }
}
