/*
 * Wraps the platform's Base64, MD5, HMAC-SHA256, AES and RSA primitives behind string- and
 * byte-based methods exposed as a service. String inputs become bytes with UTF-8 unless an
 * encoding is passed in, and binary results come back as Base64 or lowercase hex text. The RSA
 * methods turn enum choices into platform padding settings and hand the work to RSAKeyPair,
 * RSAPublicKeyProvider and RSAPrivateKeyProvider, building a fresh provider on every call, so no
 * key state is kept between calls.
 */
using System;
using Torlador.Melbetro.Core;
using System.Security.Cryptography;

namespace Torlador.Melbetro.Security
{
    using Exception = System.Exception;
    /// <summary>
    /// 加密服务。
    /// </summary>
    public class EncryptService : BaseService, IEncryptService
    {
        /// <summary>
        /// 监控信息
        /// </summary>
        public override Core.IMonitorInfo GetMonitorInfo()
        {
            return new Core.MonitorInfo(this);
        }
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public EncryptService() : base(false) { }

        /// <summary>
        /// GetBytes runs before the try, so an exception from it, such as one for a null source,
        /// reaches the caller; only the Base64 step falls back to returning the source unchanged.
        /// With UTF-8, "hi" gives bytes 68 69 and the result "aGk=".
        /// </summary>
        public string EncodeBase64(System.Text.Encoding encode, string source)
        {
            string result = "";
            byte[] bytes = encode.GetBytes(source);
            try
            {
                result = Convert.ToBase64String(bytes);
            }
            catch
            {
                result = source;
            }
            return result;
        }
        public string EncodeBase64(string source)
        {
            return EncodeBase64(System.Text.Encoding.UTF8, source);
        }


        /// <summary>
        /// Inverse of EncodeBase64: "aGk=" decodes to bytes 68 69 and, with UTF-8, to "hi". Input
        /// that is not valid Base64 is caught and returned as is, so a caller cannot tell a failed
        /// decode from text passed straight through.
        /// </summary>
        public string DecodeBase64(System.Text.Encoding encode, string result)
        {
            string decode = "";
            try
            {
                byte[] bytes = Convert.FromBase64String(result);
                decode = encode.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }

        public string DecodeBase64(string result)
        {
            return DecodeBase64(System.Text.Encoding.UTF8, result);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of source and writes each of the 16 digest bytes as two lowercase
        /// hex digits, giving 32 characters. The accumulator starts as null, which string
        /// concatenation treats as empty; since the digest is never empty, the result is never
        /// null.
        /// </summary>
        public string MD5(string source)
        {
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] sourceBytes = System.Text.Encoding.UTF8.GetBytes(source);
            byte[] targetBytes = md5.ComputeHash(sourceBytes);
            string md5Str = null;
            for (int node = 0; node < targetBytes.Length; node++)
            {
                md5Str += targetBytes[node].ToString("x2");
            }
            return md5Str;
        }

        /// <summary>
        /// A null key becomes an empty key instead of an error. The 32-byte MAC is returned as
        /// Base64, which is always 44 characters ending in one '='.
        /// </summary>
        public string HmacSHA256(string message, string key)
        {
            key ??= "";
            var encoding = new System.Text.UTF8Encoding();
            byte[] keyByte = encoding.GetBytes(key);
            byte[] messageBytes = encoding.GetBytes(message);
            using var hmacsha256 = new HMACSHA256(keyByte);
            byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
            return Convert.ToBase64String(hashmessage);
        }

        /// <summary>
        /// The check counts UTF-16 characters, but the key bytes come from UTF-8: 32 ASCII
        /// characters give a 32-byte AES-256 key, while non-ASCII characters yield more bytes,
        /// which the Key setter rejects. ECB needs no IV, so nothing besides the key has to travel
        /// with the ciphertext. PKCS7 pads up to the next 16-byte block: 5 bytes of text become 16
        /// bytes (24 Base64 characters), and exactly 16 bytes become 32 (44 characters).
        /// </summary>
        public string AesEncrypt(string encryptStr, string key)
        {
            if (key.Length != 32)
            {
                throw new Exception("key长度必须为32位字符。");
            }
            byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(key);

            byte[] toEncryptStr = System.Text.Encoding.UTF8.GetBytes(encryptStr);

            Aes aes = Aes.Create();

            aes.Key = toEncryptArray;
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;

            byte[]? resultArray = aes.CreateEncryptor().TransformFinalBlock(toEncryptStr, 0, toEncryptStr.Length);

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }


        /// <summary>
        /// Byte-level variant with no length check of its own; the Aes Key setter accepts 16, 24 or
        /// 32 bytes and throws on other sizes. Its mode and padding match AesDecrypt(byte[],
        /// byte[]), and the two have to stay in step to round-trip.
        /// </summary>
        public byte[] AesEncrypt(byte[] toEncryptArray, byte[] keyArray)
        {
            using Aes aes = Aes.Create();
            aes.Key = keyArray;
            aes.Mode = CipherMode.ECB; //CBC, CFB, CTR, ECB, OFB 
            aes.Padding = PaddingMode.PKCS7; //PKCS7, None, Zeros, ANSIX923, ISO10126
            ICryptoTransform cTransform = aes.CreateEncryptor();
            return cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        }

        /// <summary>
        /// Mirrors AesEncrypt(string, string), with the same key rule and the same ECB/PKCS7
        /// settings; the input must be the Base64 text that method produced. A wrong key usually
        /// shows up as a CryptographicException from the padding check, and invalid Base64 throws a
        /// FormatException instead of being passed through as in DecodeBase64.
        /// </summary>
        public string AesDecrypt(string decryptStr, string key)
        {
            if (key.Length != 32)
            {
                throw new  Exception("key长度必须为32位字符。");
            }
            byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(key);

            byte[] toEncryptStr = Convert.FromBase64String(decryptStr);

            Aes aes = Aes.Create();

            aes.Key = toEncryptArray;
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;

            byte[]? resultArray = aes.CreateDecryptor().TransformFinalBlock(toEncryptStr, 0, toEncryptStr.Length);

            return System.Text.Encoding.UTF8.GetString(resultArray);
        }

        public byte[] AesDecrypt(byte[] toEncryptArray, byte[] keyArray)
        {
            using var aes = Aes.Create();
            aes.Key = keyArray;
            aes.Mode = CipherMode.ECB; //CBC, CFB, CTR, ECB, OFB 
            aes.Padding = PaddingMode.PKCS7; //PKCS7, None, Zeros, ANSIX923, ISO10126  
            ICryptoTransform cTransform = aes.CreateDecryptor();
            return cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        }
        /// <summary>
        /// The chosen formats decide how the exported key strings must later be read, so the same
        /// formats have to be passed back to the RSA methods below.
        /// </summary>
        public RSAKeyPair GeneratRASKeyPair(int keySize = 2048, PrivateKeyFormat privateKeyFormat = PrivateKeyFormat.PKCS8, PublicKeyFormat publicKeyFormat = PublicKeyFormat.SPKI)
        {
            return RSAKeyPair.GeneratKeyPair(keySize, privateKeyFormat, publicKeyFormat);
        }

        /// <summary>
        /// PKCS1 ignores algorithmType, and OAEP picks the OAEP variant with the matching hash. Any
        /// other mode, or OAEP with an unlisted hash, keeps the OaepSHA256 default. For example,
        /// (OAEP, SHA384) gives OaepSHA384 and (PKCS1, SHA512) gives Pkcs1.
        /// </summary>
        public string RsaEncrypt(string data, string publicKey, PublicKeyFormat publicKeyFormat, RSAPaddingMode paddingMode, RSAHashAlgorithmType algorithmType)
        {
            RSAEncryptionPadding usePadding = RSAEncryptionPadding.OaepSHA256;

            switch (paddingMode)
            {
                case RSAPaddingMode.PKCS1:
                    usePadding = RSAEncryptionPadding.Pkcs1;
                    break;
                case RSAPaddingMode.OAEP:
                    switch (algorithmType)
                    {
                        case RSAHashAlgorithmType.SHA1:
                            usePadding = RSAEncryptionPadding.OaepSHA1;
                            break;
                        case RSAHashAlgorithmType.SHA256:
                            usePadding = RSAEncryptionPadding.OaepSHA256;
                            break;
                        case RSAHashAlgorithmType.SHA384:
                            usePadding = RSAEncryptionPadding.OaepSHA384;
                            break;
                        case RSAHashAlgorithmType.SHA512:
                            usePadding = RSAEncryptionPadding.OaepSHA512;
                            break;
                    }
                    break;
                default:
                    break;
            }

            RSAPublicKeyProvider RSAPublicKey = new RSAPublicKeyProvider(publicKey, publicKeyFormat);
            return RSAPublicKey.Encrypt(data, usePadding);
        }
        /// <summary>
        /// Same padding mapping as RsaEncrypt, so decryption needs the mode and hash pair the data
        /// was encrypted with; a change to one switch has to be made in both.
        /// </summary>
        public string RsaDecrypt(string data, string privateKey, PrivateKeyFormat privateKeyFormat, RSAPaddingMode paddingMode, RSAHashAlgorithmType algorithmType)
        {
            RSAEncryptionPadding usePadding = RSAEncryptionPadding.OaepSHA256;

            switch (paddingMode)
            {
                case RSAPaddingMode.PKCS1:
                    usePadding = RSAEncryptionPadding.Pkcs1;
                    break;
                case RSAPaddingMode.OAEP:
                    switch (algorithmType)
                    {
                        case RSAHashAlgorithmType.SHA1:
                            usePadding = RSAEncryptionPadding.OaepSHA1;
                            break;
                        case RSAHashAlgorithmType.SHA256:
                            usePadding = RSAEncryptionPadding.OaepSHA256;
                            break;
                        case RSAHashAlgorithmType.SHA384:
                            usePadding = RSAEncryptionPadding.OaepSHA384;
                            break;
                        case RSAHashAlgorithmType.SHA512:
                            usePadding = RSAEncryptionPadding.OaepSHA512;
                            break;
                    }
                    break;
                default:
                    break;
            }


            RSAPrivateKeyProvider RSAPrivateKey = new RSAPrivateKeyProvider(privateKey, privateKeyFormat);
            return RSAPrivateKey.Decrypt(data, usePadding);
        }

        /// <summary>
        /// For callers that already hold an RSAEncryptionPadding, bypassing the enum mapping.
        /// </summary>
        public string RsaDecrypt(string data, string privateKey, PrivateKeyFormat privateKeyFormat, RSAEncryptionPadding padding)
        {
            return new RSAPrivateKeyProvider(privateKey, privateKeyFormat).Decrypt(data, padding);
        }

        /// <summary>
        /// rsaType picks the signature hash, SHA256 by default; sign is read as Base64 and data is
        /// hashed from its UTF-8 bytes.
        /// </summary>
        public bool RsaVerifySign(string data, string sign, string publicKey, PublicKeyFormat publicKeyFormat, RSASignaturePadding signaturePadding, RSAHashAlgorithmType rsaType = RSAHashAlgorithmType.SHA256)
        {
            RSAPublicKeyProvider RSAPublicKey = new RSAPublicKeyProvider(publicKey, publicKeyFormat);
            return RSAPublicKey.Verify(data, sign, signaturePadding, rsaType);
        }

        /// <summary>
        /// The padding and rsaType used here have to be passed again to RsaVerifySign for the
        /// signature to check out.
        /// </summary>
        public string RsaSign(string data, string privateKey, PrivateKeyFormat privateKeyFormat, RSASignaturePadding signaturePadding, RSAHashAlgorithmType rsaType = RSAHashAlgorithmType.SHA256)
        {
            RSAPrivateKeyProvider RSAPrivateKey = new RSAPrivateKeyProvider(privateKey, privateKeyFormat);
            return RSAPrivateKey.Sign(data, signaturePadding, rsaType);
        }
    }
}
