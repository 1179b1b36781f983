namespace Torlador.Melbetro.Security;

public interface IEncryptService : Core.IService
{
    string AesEncrypt(string encryptStr, string key);
    /// <summary>
    /// The byte overloads take raw key bytes, and the string overloads take the key as a string.
    /// </summary>
    byte[] AesEncrypt(byte[] toEncryptArray, byte[] keyArray);
    byte[] AesDecrypt(byte[] toEncryptArray, byte[] keyArray);
    string AesDecrypt(string decryptStr, string key);
    /// <summary>
    /// The overloads without an Encoding use the implementation's default encoding.
    /// </summary>
    string DecodeBase64(System.Text.Encoding encode, string result);
    string DecodeBase64(string result);
    string EncodeBase64(System.Text.Encoding encode, string source);
    string EncodeBase64(string source);
    string HmacSHA256(string message, string secret);
    string MD5(string source);

    /// <summary>
    /// PKCS8 private keys go with SPKI public keys; both defaults are 2048-bit keys.
    /// </summary>
    RSAKeyPair GeneratRASKeyPair(int keySize = 2048, PrivateKeyFormat privateKeyFormat = PrivateKeyFormat.PKCS8, PublicKeyFormat publicKeyFormat = PublicKeyFormat.SPKI);
    /// <summary>
    /// RS加密
    /// </summary>
    /// <param name="data">待加密的字符串</param>
    /// <param name="publicKey">公钥，支持PKCS1和PKCS8格式</param>
    /// <param name="publicKeyFormat">公钥格式</param>
    /// <param name="paddingMode">padding mode</param>
    /// <param name="algorithmType">rsa hash algorithm type</param>
    /// <returns></returns>
    string RsaEncrypt(string data, string publicKey, PublicKeyFormat publicKeyFormat, RSAPaddingMode paddingMode, RSAHashAlgorithmType algorithmType);
    /// <summary>
    /// RSA解密
    /// </summary>
    /// <param name="data">待解密的字符串</param>
    /// <param name="privateKey">私钥，支持PKCS1和PKCS8两种格式</param>
    /// <param name="privateKeyFormat">是否Pkcs8私钥</param>
    /// <param name="paddingMode">padding mode</param>
    /// <param name="algorithmType">rsa hash algorithm type</param>
    /// <returns></returns>
    string RsaDecrypt(string data, string privateKey, PrivateKeyFormat privateKeyFormat, RSAPaddingMode paddingMode, RSAHashAlgorithmType algorithmType);
    // the form the Account plug-in (010) calls: the padding given as such
    string RsaDecrypt(string data, string privateKey, PrivateKeyFormat privateKeyFormat, System.Security.Cryptography.RSAEncryptionPadding padding);
    /// <summary>
    /// RSA验签
    /// <para>
    /// 注意：如果/text/plain作为传输格式，通过JqAjax请求到WebApi的数据，字符串将以UrlCode的方式编码，接收到的参数，需要当前WebApi先解码（string.UrlDecode），然后再获取到正确的Content，它才是发送方签名的时候的原文
    /// </para>
    /// </summary>
    /// <param name="data">待验签的字符串</param>
    /// <param name="sign">Base64编码的字符串</param>
    /// <param name="publicKey">公钥，支持PKCS1和PKCS8格式</param>
    /// <param name="publicKeyFormat">公钥格式</param>
    /// <param name="signaturePadding">Signature padding mode</param>
    /// <param name="rsaType">Signature algorithm type</param>
    /// <returns></returns>
    bool RsaVerifySign(string data, string sign, string publicKey, PublicKeyFormat publicKeyFormat, System.Security.Cryptography.RSASignaturePadding signaturePadding, RSAHashAlgorithmType rsaType = RSAHashAlgorithmType.SHA256);
    /// <summary>
    /// Returns a Base64 signature, which is the form RsaVerifySign expects for sign.
    /// </summary>
    string RsaSign(string data, string privateKey, PrivateKeyFormat privateKeyFormat, System.Security.Cryptography.RSASignaturePadding signaturePadding, RSAHashAlgorithmType rsaType = RSAHashAlgorithmType.SHA256);
}
/// <summary>
/// SPKI is the X.509 SubjectPublicKeyInfo public key format.
/// </summary>
public enum PublicKeyFormat
{
    /// <summary> PKCS#1 </summary>
    PKCS1,
    /// <summary> PKCS#8 </summary>
    SPKI,
    // the name the Developer plug-in (014) uses (PEM text of the SPKI key)
    Pem = SPKI,
    // the name the Account plug-in (010) records an uploaded public key under (as PrivateKeyFormat.Xml: PKCS#1)
    Xml = PKCS1
}
public enum PrivateKeyFormat
{
    /// <summary> PKCS#1 </summary>
    PKCS1,
    /// <summary> PKCS#8 </summary>
    PKCS8,
    /// <summary> PKCS#8 </summary>
    EncryptedPKCS8,
    // the names the Developer plug-in (014) uses: Pem for its default key pair (PKCS#8, beside the SPKI public key),
    // Xml for the other format it asks for; this build keeps that key as PKCS#1
    Pem = PKCS8,
    Xml = PKCS1
}
/// <summary>
/// None is 0 so that a default value means the algorithm was not set.
/// </summary>
public enum RSAHashAlgorithmType
{
    /// <summary> Unknown </summary>
    None = 0,
    /// <summary> SHA1 </summary>
    SHA1,
    /// <summary> SHA256 </summary>
    SHA256,
    /// <summary> SHA384 </summary>
    SHA384,
    /// <summary> SHA512 </summary>
    SHA512,
    /// <summary> MD5 (set by the Developer plug-in (014) beside PKCS#1 padding, which uses no hash) </summary>
    MD5
}
public enum RSAPaddingMode
{
    /// <summary> PaddingMode.Pkcs1 </summary>
    PKCS1,
    /// <summary> PaddingMode.OAEP </summary>
    OAEP,
    // the name the Developer plug-in (014) uses (OAEP with SHA-256, the hash it sets beside it)
    OaepSHA256 = OAEP
}
