/*
 * Loads an RSA private key from Base64 text in PKCS#1, PKCS#8 or encrypted PKCS#8 form, then signs
 * strings, decrypts Base64 ciphertext and exports the key again as Base64 PKCS#8. The constructor
 * fixes the text encoding (UTF-8 unless one is given) and builds the key once. Every other method
 * reads that shared key and encoding.
 */
using System;
using System.Security.Cryptography;

namespace Torlador.Melbetro.Security
{
    using Exception = System.Exception;
    public class RSAPrivateKeyProvider : RSAProviderBase
    {
        private readonly RSA _privateKeyRsa;
        private readonly System.Text.Encoding _encoding;

        public RSAPrivateKeyProvider(string privateKey, PrivateKeyFormat privateKeyFormat, System.Text.Encoding? encoding = null, string password = "")
        {

            _encoding = encoding == null ? System.Text.Encoding.UTF8 : encoding;
            // A null or empty key string leaves the key field unset, and Decrypt then throws.
            if (!string.IsNullOrEmpty(privateKey))
            {
                _privateKeyRsa = CreateRsaFromPrivateKey(privateKey, privateKeyFormat, password: password);
            }
        }

        public string ExportPrivateKey()
        {
            var privateKeyBits = _privateKeyRsa.ExportPkcs8PrivateKey();
            return Convert.ToBase64String(privateKeyBits);
        }

        public string Sign(string data, RSASignaturePadding signaturePadding, RSAHashAlgorithmType rsaType = RSAHashAlgorithmType.SHA256)
        {
            // SHA1, SHA384 and SHA512 map directly; SHA256 and any other value fall back to
            // SHA256.
            var hashAlgorithmName = rsaType switch
            {
                RSAHashAlgorithmType.SHA1 => HashAlgorithmName.SHA1,
                RSAHashAlgorithmType.SHA384 => HashAlgorithmName.SHA384,
                RSAHashAlgorithmType.SHA512 => HashAlgorithmName.SHA512,
                _ => HashAlgorithmName.SHA256
            };
            var dataBytes = _encoding.GetBytes(data);

            var signatureBytes = _privateKeyRsa.SignData(dataBytes, hashAlgorithmName, signaturePadding);

            return Convert.ToBase64String(signatureBytes);
        }


        public string Decrypt(string cipherText, RSAEncryptionPadding encryptionPadding)
        {
            if (_privateKeyRsa == null)
            {
                throw new Exception("_privateKeyRsaProvider is null");
            }
            var cipherbyte = Convert.FromBase64String(cipherText);
            // The decrypted bytes are decoded with the same encoding the constructor chose, so the
            // plaintext must have been encoded that way before encryption.
            return _encoding.GetString(_privateKeyRsa.Decrypt(cipherbyte, encryptionPadding));
        }







        public RSA CreateRsaFromPrivateKey(string privateKey, PrivateKeyFormat privateKeyFormat, int keySize = 2048, string password = "")
        {
            // The import below replaces this generated key, so the imported key's own size
            // applies, not keySize.
            RSA rsa = RSA.Create(keySize);
            var privateKeyBits = Convert.FromBase64String(privateKey);
            int bytesRead;
            switch (privateKeyFormat)
            {
                case PrivateKeyFormat.PKCS1:
                    rsa.ImportRSAPrivateKey(privateKeyBits.AsSpan(0, privateKeyBits.Length), out bytesRead);
                    break;
                // The password is used only in this branch; the other formats ignore it.
                case PrivateKeyFormat.EncryptedPKCS8:
                    rsa.ImportEncryptedPkcs8PrivateKey(password, privateKeyBits.AsSpan(0, privateKeyBits.Length), out bytesRead);
                    break;
                case PrivateKeyFormat.PKCS8:
                // Any format value not listed above is read as unencrypted PKCS#8.
                default:
                    rsa.ImportPkcs8PrivateKey(privateKeyBits.AsSpan(0, privateKeyBits.Length), out bytesRead);
                    break;
            }

            if (bytesRead == 0) return null!;
            return rsa;
        }
    }
}
