using System;
using System.Web;
using Torlador.Melbetro.Helpers;
using Torlador.Melbetro.ORM.BizModel;

namespace Torlador.Melbetro.Ladder.Wechat
{
    /// <summary>
    /// 会话描述
    /// </summary>
    public class Session
    {
        /// <summary>
        /// openid
        /// </summary>
        public String OpenId { get; set; }
        /// <summary>
        /// session_key
        /// </summary>
        public String SessionKey { get; set; }
        /// <summary>
        /// UnionId - 可以通过code2Session获取到.
        /// </summary>
        public String UnionId { get; set; }
        /// <summary>
        /// 错误码
        /// </summary>
        public int ErrCode { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public String ErrMsg { get; set; }
    }
}
