namespace Torlador.Melbetro.SAAS.Exchange
{
    /// <summary>
    /// Login data for a WeChat user. The OpenId and UnionId are the two login paths, and UnionAppId
    /// names the calling app.
    /// </summary>
    public interface IWxUserLoginInfo
    {
        /// <summary>
        /// 微信OpenID登录方式
        /// </summary>
        string WxOpenId { get; }

        /// <summary>
        /// 微信UnionID登录方式
        /// </summary>
        string WxUnionId { get; }

        /// <summary>
        /// 当前应用的UnionAppId
        /// </summary>
        string UnionAppId { get; }
    }
}
