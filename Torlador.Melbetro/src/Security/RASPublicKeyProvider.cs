/*
 * Wraps an RSA public key imported from a Base64 string to verify signatures and to encrypt text
 * into Base64 ciphertext. The text encoding defaults to UTF-8, and the key is imported only for a
 * non-empty string. To work with RASPrivateKeyProvider, both sides must agree on key format,
 * encoding, padding and hash choice.
 */
using System.Security.Cryptography;
using System.Text;

namespace Torlador.Melbetro.Security
{
    using Exception = System.Exception;
    public class RASPublicKeyProvider : RASProviderBase
    {
        private readonly RSA _publicKeyRsa;

        private readonly Encoding _encoding;


        public RASPublicKeyProvider(string? publicKey, PublicKeyFormat publicKeyFormat, Encoding? encoding = null)
        {
            _encoding = encoding == null ? Encoding.UTF8 : encoding;
            if (!string.IsNullOrEmpty(publicKey))
            {
                _publicKeyRsa = CreateRsaFromPublicKey(publicKey, publicKeyFormat);
            }
        }

        public bool Verify(string? data, string? sign, RSASignaturePadding signaturePadding, RSAAlgorithmType rsaType = RSAAlgorithmType.SHA256)
        {
            // As in signing, anything but SHA1 means SHA256, so this choice must match the
            // signer's.
            var hashAlgorithmName = rsaType == RSAAlgorithmType.SHA1 ? HashAlgorithmName.SHA1 : HashAlgorithmName.SHA256;

            byte[] dataBytes = _encoding.GetBytes(data!);
            byte[] signBytes = Convert.FromBase64String(sign!);

            return _publicKeyRsa.VerifyData(dataBytes, signBytes, hashAlgorithmName, signaturePadding);
        }

        public string? Encrypt(string text, RSAEncryptionPadding encryptionPadding)
        {
            if (_publicKeyRsa == null)
            {
                throw new Exception("_publicKeyRsaProvider is null");
            }

            // Text is encoded, encrypted with the given padding, and the result is Base64-encoded.
            return Convert.ToBase64String(_publicKeyRsa.Encrypt(_encoding.GetBytes(text), encryptionPadding));
        }

        public RSA CreateRsaFromPublicKey(string? publicKeyString, PublicKeyFormat publicKeyFormat, int keySize = 2048)
        {
            var publicRsa = RSA.Create(keySize);
            var publicKey = Convert.FromBase64String(publicKeyString!);
            int count = 0;
            switch (publicKeyFormat)
            {
                case PublicKeyFormat.PKCS1:
                    publicRsa.ImportRSAPublicKey(publicKey, out count);
                    break;
                case PublicKeyFormat.SPKI:
                // Any format other than PKCS1 is read as SubjectPublicKeyInfo.
                default:
                    publicRsa.ImportSubjectPublicKeyInfo(publicKey, out count);
                    break;
            }
            // Null when the import read zero bytes.
            return count == 0 ? null : publicRsa;
        }

    }

}
