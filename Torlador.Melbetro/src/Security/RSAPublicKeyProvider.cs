/*
 * Loads a Base64 public key in PKCS#1 or SubjectPublicKeyInfo form into a platform RSA object
 * once, in the constructor, and then uses it to encrypt text and check signatures. Text becomes
 * bytes through the encoding given at construction, UTF-8 by default, and ciphertext and
 * signatures travel as Base64.
 */
using System;
using System.Security.Cryptography;

namespace Torlador.Melbetro.Security
{
    using Exception = System.Exception;
    public class RSAPublicKeyProvider : RSAProviderBase
    {
        private readonly RSA _publicKeyRsa;
        private readonly System.Text.Encoding _encoding;

        /// <summary>
        /// A null or empty key leaves the RSA field unset, and Encrypt then throws its own
        /// exception.
        /// </summary>
        public RSAPublicKeyProvider(string publicKey, PublicKeyFormat publicKeyFormat, System.Text.Encoding? encoding = null)
        {
            _encoding = encoding == null ? System.Text.Encoding.UTF8 : encoding;
            if (!string.IsNullOrEmpty(publicKey))
            {
                _publicKeyRsa = CreateRsaFromPublicKey(publicKey, publicKeyFormat);
            }
        }

        /// <summary>
        /// rsaType values other than SHA1, SHA384 and SHA512 are checked with SHA256.
        /// </summary>
        public bool Verify(string data, string sign, RSASignaturePadding signaturePadding, RSAHashAlgorithmType rsaType = RSAHashAlgorithmType.SHA256)
        {
            var hashAlgorithmName = rsaType switch
            {
                RSAHashAlgorithmType.SHA1 => HashAlgorithmName.SHA1,
                RSAHashAlgorithmType.SHA384 => HashAlgorithmName.SHA384,
                RSAHashAlgorithmType.SHA512 => HashAlgorithmName.SHA512,
                _ => HashAlgorithmName.SHA256
            };
            var dataBytes = _encoding.GetBytes(data);
            var signBytes = Convert.FromBase64String(sign);
            return _publicKeyRsa.VerifyData(dataBytes, signBytes, hashAlgorithmName, signaturePadding);
        }


        /// <summary>
        /// Plaintext must fit in one RSA block. With a 2048-bit key that is 256 - 11 = 245 bytes
        /// under PKCS1 and 256 - 2*32 - 2 = 190 bytes under OAEP-SHA256; longer text makes the
        /// platform throw.
        /// </summary>
        public string Encrypt(string text, RSAEncryptionPadding encryptionPadding)
        {
            if (_publicKeyRsa == null)
            {
                throw new Exception("_publicKeyRsaProvider is null");
            }
            return Convert.ToBase64String(_publicKeyRsa.Encrypt(_encoding.GetBytes(text), encryptionPadding));
        }

        /// <summary>
        /// The keySize given to RSA.Create is replaced by the size of the imported key. Malformed
        /// data makes the import throw, and null is returned only when the import reports that it
        /// read no bytes.
        /// </summary>
        public RSA CreateRsaFromPublicKey(string publicKeyString, PublicKeyFormat publicKeyFormat, int keySize = 2048)
        {
            var rsa = RSA.Create(keySize);
            var publicKeyBytes = Convert.FromBase64String(publicKeyString);

            int bytesRead;
            switch (publicKeyFormat)
            {
                case PublicKeyFormat.PKCS1:
                    rsa.ImportRSAPublicKey(publicKeyBytes.AsSpan(0, publicKeyBytes.Length), out bytesRead);
                    break;
                case PublicKeyFormat.SPKI:
                default:
                    rsa.ImportSubjectPublicKeyInfo(publicKeyBytes.AsSpan(0, publicKeyBytes.Length), out bytesRead);
                    break;
            }
            if (bytesRead == 0) return null!;
            return rsa;
        }
    }
}
