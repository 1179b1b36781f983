/*
 * Holds an RSA key pair as Base64 strings along with the settings used to make it: modulus length,
 * hash algorithm, and private and public key formats. The static generator creates a fresh RSA key
 * of the requested size, exports each half in the chosen format and Base64-encodes it, disposing
 * the RSA object before returning. Keys made here can be read back by RASPrivateKeyProvider and
 * RASPublicKeyProvider when they are given the same formats.
 */
using System.Security.Cryptography;

namespace Torlador.Melbetro.Security
{
    public class RASKeyPair
    {
        public int ModulusLength { get; private set; } = 2048;

        public HashAlgorithmName HashAlgorithmName { get; private set; } = HashAlgorithmName.SHA256;

        /// <summary>
        ///生成公钥私钥格式
        /// </summary>
        public PrivateKeyFormat PrivateKeyFormat { get; private set; } = PrivateKeyFormat.PKCS8;

        /// <summary>
        ///生成公钥私钥格式
        /// </summary>
        public PublicKeyFormat PublicKeyFormat { get; private set; } = PublicKeyFormat.SPKI;

        /// <summary>
        /// 私钥
        /// </summary>
        public string? PrivateKey { get; set; }

        /// <summary>
        /// 公钥
        /// </summary>
        public string? PublicKey { get; set; }

        /// <summary>
        /// Only records the settings; PrivateKey and PublicKey stay null until assigned.
        /// </summary>
        public RASKeyPair(int modulusLength, HashAlgorithmName hashAlgorithmName,
            PrivateKeyFormat privateKeyFormat, PublicKeyFormat publicKeyFormat)
        {
            ModulusLength = modulusLength;
            HashAlgorithmName = hashAlgorithmName;
            PrivateKeyFormat = privateKeyFormat;
            PublicKeyFormat = publicKeyFormat;
        }

        /// <summary>
        /// HashAlgorithmName is always set to SHA256 here, whatever key size or formats are
        /// requested.
        /// </summary>
        public static RASKeyPair GeneratKeyPair(int keySize = 2048, PrivateKeyFormat privateKeyFormat = PrivateKeyFormat.PKCS8,
            PublicKeyFormat publicKeyFormat = PublicKeyFormat.SPKI)
        {
            RASKeyPair rasKeyPair = new RASKeyPair(keySize, HashAlgorithmName.SHA256, privateKeyFormat, publicKeyFormat);
            using (var rsa = RSA.Create(keySize))
            {

                switch (privateKeyFormat)
                {
                    case PrivateKeyFormat.PKCS1:
                        rasKeyPair.PrivateKey = Convert.ToBase64String(rsa.ExportRSAPrivateKey());
                        break;
                    case PrivateKeyFormat.PKCS8:
                    // EncryptedPKCS8 has no case here, so it falls to default and yields an
                    // unencrypted PKCS8 key.
                    default:
                        rasKeyPair.PrivateKey = Convert.ToBase64String(rsa.ExportPkcs8PrivateKey());
                        break;
                }

                switch (publicKeyFormat)
                {
                    case PublicKeyFormat.PKCS1:
                        rasKeyPair.PublicKey = Convert.ToBase64String(rsa.ExportRSAPublicKey());
                        break;
                    case PublicKeyFormat.SPKI:
                    default:
                        rasKeyPair.PublicKey = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
                        break;
                }
            }
            return rasKeyPair;
        }

    }

}
