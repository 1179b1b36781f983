namespace Torlador.Melbetro.Security;

public interface IRsaKeyPair
{
    /// <summary>
    /// Key size in bits, for example 2048.
    /// </summary>
    int ModulusLength { get; }
    RSAHashAlgorithmType HashAlgorithmName { get; }
    RSAPaddingMode PaddingMode { get; }
    /// <summary>
    /// 私钥
    /// </summary>
    string PrivateKey { get; }
    /// <summary>
    /// 私钥解锁密码
    /// </summary>
    string KeyPassword { get; }
    /// <summary>
    /// 私钥格式
    /// <para>
    /// .NET Core 中仅支持PKCS1和PKCS8格式，即不支持PKCS1的加密格式和PKCS8的非加密格式
    /// </para>
    /// </summary>
    PrivateKeyFormat PrivateKeyFormat { get; }
    /// <summary>
    /// 公钥
    /// </summary>
    string PublicKey { get; }
    /// <summary>
    /// 公钥格式
    /// <para>
    /// .NET Core 中仅支持PKCS1和SPKI格式，即不支持PKCS1的加密格式和PKCS8的非加密格式
    /// </para>
    /// </summary>
    PublicKeyFormat PublicKeyFormat { get; }
}
