/*
 * Wraps an RSA private key imported from a Base64 string to sign text and decrypt Base64
 * ciphertext. The constructor picks the text encoding, UTF-8 by default, and imports the key only
 * when the string is non-empty, so a provider built with no key holds no RSA object. Sign and
 * Decrypt both turn text into bytes with that same encoding, so the verifying or encrypting side
 * must use a matching one.
 */
using System.Security.Cryptography;
using System.Text;

namespace Torlador.Melbetro.Security
{
    using Exception = System.Exception;

    public class RASPrivateKeyProvider : RASProviderBase
    {
        private readonly RSA _privateKeyRsa;
        private readonly Encoding _encoding;


        public RASPrivateKeyProvider(string? privateKey, PrivateKeyFormat privateKeyFormat, Encoding? encoding = null, string password = "")
        {
            _encoding = encoding == null ? Encoding.UTF8 : encoding;
            if (!string.IsNullOrEmpty(privateKey))
            {
                _privateKeyRsa = CreateRsaFromPrivateKey(privateKey, privateKeyFormat, password: password);
            }
        }

        public string ExportPrivateKey()
        {
            // Exports the full private key as PKCS8, which can be imported again.
            return Convert.ToBase64String(_privateKeyRsa.ExportPkcs8PrivateKey());
        }
        public string Sign(string? data, RSASignaturePadding signaturePadding, RSAAlgorithmType rsaType = RSAAlgorithmType.SHA256)
        {
            // Any value other than SHA1 selects SHA256.
            var hashAlgorithmName = rsaType == RSAAlgorithmType.SHA1 ? HashAlgorithmName.SHA1 : HashAlgorithmName.SHA256;

            var dataBytes = _encoding.GetBytes(data!);

            return Convert.ToBase64String(_privateKeyRsa.SignData(dataBytes, hashAlgorithmName, signaturePadding));
        }

        public string Decrypt(string? cipherText, RSAEncryptionPadding encryptionPadding)
        {
            if (_privateKeyRsa == null)
            {
                throw new Exception("_privateKeyRsaProvider is null");
            }

            // The ciphertext is Base64-decoded and decrypted with the given padding, and the
            // plaintext bytes are decoded with the provider's encoding.
            return _encoding.GetString(_privateKeyRsa.Decrypt(Convert.FromBase64String(cipherText!), encryptionPadding));
        }

        /// <summary>
        /// The password is used only by EncryptedPKCS8 keys; the constructor passes on the one it is given.
        /// </summary>
        public RSA CreateRsaFromPrivateKey(string? privateKey, PrivateKeyFormat privateKeyFormat, int keySize = 2048, string password = "")
        {
            // keySize only sizes the initial object; importing a key replaces its parameters with
            // those of the imported key.
            var privateRsa = RSA.Create(keySize);
            var privateKeyRsa = Convert.FromBase64String(privateKey!);
            var pwd = password;
            int count = 0;
            switch (privateKeyFormat)
            {
                case PrivateKeyFormat.PKCS1:
                    privateRsa.ImportRSAPrivateKey(privateKeyRsa, out count);
                    break;
                case PrivateKeyFormat.EncryptedPKCS8:
                    privateRsa.ImportEncryptedPkcs8PrivateKey(pwd, privateKeyRsa, out count);
                    break;
                case PrivateKeyFormat.PKCS8:
                default:
                    privateRsa.ImportPkcs8PrivateKey(privateKeyRsa, out count);
                    break;
            }

            // count is the number of bytes the import read; zero yields null instead of the RSA
            // object.
            return count == 0 ? null : privateRsa;
        }
    }
}
