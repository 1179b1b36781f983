using Torlador.Melbetro.Account.Core;

namespace Torlador.Melbetro.Account.Entities
{
    /// <summary>
    /// WeChat identity of a user, together with the client app it came through.
    /// </summary>
    class WxUserLoginInfo : IWxUserLoginInfo
    {
        /// <summary>
        /// 微信OPENID
        /// </summary>
        public string WxOpenId { get; set; } = "";
        /// <summary>
        /// 微信UNIONID
        /// </summary>
        public string WxUnionId { get; set; } = "";
        /// <summary>
        /// 客户端APPID
        /// </summary>
        public string UnionAppId { get; set; } = "";
    }
}
