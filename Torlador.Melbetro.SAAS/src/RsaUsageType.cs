namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 非对称密钥用途类型
    /// </summary>
    public enum RsaUsageType
    {
        /// <summary>
        /// 用作请求时加签名，应答时验签名
        /// </summary>
        ForRequest = 0,

        /// <summary>
        /// 用作请求时解密文，应答时加密文
        /// </summary>
        ForResponse = 1,

        /// <summary>
        /// 用作存储敏感数据时加密文，用作CRM身份认证
        /// </summary>
        ForStorage = 2,

        /// <summary>
        /// 用作内部加签名和验签名
        /// </summary>
        ForInner = 3
    }
}
