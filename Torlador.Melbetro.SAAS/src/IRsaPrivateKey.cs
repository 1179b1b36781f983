using Torlador.Melbetro.Security;

namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// Private key record; the key content may be password protected and is read with the stated
    /// format, padding and hash.
    /// </summary>
    public interface IRsaPrivateKey
    {
        /// <summary>
        /// 识别名
        /// </summary>
        string Key { get; }
        /// <summary>
        /// 所属商户识别名
        /// </summary>
        string MerchKey { get; }
        /// <summary>
        /// 用途类型
        /// </summary>
        RsaUsageType UsageType { get; }
        /// <summary>
        /// 密钥内容
        /// </summary>
        string KeyContent { get; }
        /// <summary>
        /// 密钥内容格式
        /// </summary>
        PrivateKeyFormat KeyFormat { get; }
        /// <summary>
        /// 密钥密码
        /// </summary>
        string KeyPassword { get; }
        /// <summary>
        /// 加密模式
        /// </summary>
        RSAPaddingMode PaddingMode { get; }
        /// <summary>
        /// 加密Hash算法
        /// </summary>
        RSAHashAlgorithmType HashAlgorithmName { get; }
    }
}
