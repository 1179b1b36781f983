namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// SAAS内部缓存和消息订阅频道类
    /// </summary>
    public class CacheChannelNameSettings
    {
        /// <summary>
        /// 默认静态配置实例
        /// </summary>
        public static CacheChannelNameSettings Default = new CacheChannelNameSettings();

        #region 通用类，可动用，自行新建缓存参数类
        /// <summary>
        /// 只能使用一次的授权码
        /// </summary>
        public string OnceCodeCacheChannelName { get; private set; } = "for_OnceCode";
        #endregion

        #region 开放版

        /// <summary>
        /// 应用信息
        /// </summary>
        public string UnionAppCacheChannelName { get; private set; } = "for_UnionApp";
        /// <summary>
        /// 应用(普通API鉴权)
        /// </summary>
        public string UnionAppAuthCacheChannelName { get; private set; } = "for_UnApp_Auth";
        #endregion
        #region SAAS版

        /// <summary>
        /// 商户信息
        /// </summary>
        public string MerchantCacheChannelName { get; private set; } = "for_Merchant";
        /// <summary>
        /// 商户(普通API鉴权)
        /// </summary>
        public string MerchantAuthCacheChannelName { get; private set; } = "for_MerchantAuth";
        /// <summary>
        /// OSS配置信息
        /// </summary>
        public string MerchantOssConfigCacheChannelName { get; private set; } = "for_MerchantOss";

        #endregion

        #region 私有SDK版
        /// <summary>
        /// 私有SDK相关信息
        /// </summary>
        public string SDKReferenceCacheChannelName { get; private set; } = "for_SDKReference";
        #endregion

        /// <summary>
        /// rsa密钥对
        /// </summary>
        public string RsaKeyPairCacheChannelName { get; private set; } = "for_RsaKeyPair";
    }
}
