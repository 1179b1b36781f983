/*
 * Private key encodings chosen when exporting or importing RSA private keys.
 */
namespace Torlador.Melbetro.Security
{

    /// <summary>
    /// 支持的密钥类型
    /// </summary>
    public enum PrivateKeyFormat
    {
        PKCS1 = 0,

        PKCS8 = 1,

        EncryptedPKCS8 = 2
    }
}
