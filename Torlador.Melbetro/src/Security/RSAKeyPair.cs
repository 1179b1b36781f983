/*
 * Creates RSA key pairs and carries them as Base64 text, together with the key size and the
 * formats used to encode each half.
 */
using System;
using System.Security.Cryptography;

namespace Torlador.Melbetro.Security
{
    public class RSAKeyPair
    {
        public string PrivateKey { get; set; }
        public string PublicKey { get; set; }
        public int ModulusLength { get; private set; } = 2048;
        public PrivateKeyFormat PrivateKeyFormat { get; private set; } = PrivateKeyFormat.PKCS8;
        public PublicKeyFormat PublicKeyFormat { get; private set; } = PublicKeyFormat.SPKI;



        public RSAKeyPair(int modulusLength, HashAlgorithmName hashAlgorithmName, PrivateKeyFormat privateKeyFormat,PublicKeyFormat publicKeyFormat)
        {
            this.ModulusLength = modulusLength;
            this.PrivateKeyFormat = privateKeyFormat;
            this.PublicKeyFormat = publicKeyFormat;
        }


        /// <summary>
        /// Generates a new key of keySize bits and exports the private half as PKCS#1 or PKCS#8 and
        /// the public half as PKCS#1 or SubjectPublicKeyInfo. Each is single-line Base64 of the DER
        /// bytes, with no PEM header. Unrecognised format values fall through to PKCS8 and SPKI.
        /// The recorded formats must go with the strings, because RSAPublicKeyProvider parses a
        /// public key by the format it is told.
        /// </summary>
        public static RSAKeyPair GeneratKeyPair(int keySize = 2048, PrivateKeyFormat privateKeyFormat = PrivateKeyFormat.PKCS8, PublicKeyFormat publicKeyFormat = PublicKeyFormat.SPKI)
        {
            var keyPair = new RSAKeyPair(keySize, HashAlgorithmName.SHA256, privateKeyFormat, publicKeyFormat);
            using var rsa = RSA.Create(keySize);
            switch (privateKeyFormat)
            {
                case PrivateKeyFormat.PKCS1:
                    keyPair.PrivateKey = Convert.ToBase64String(rsa.ExportRSAPrivateKey(), Base64FormattingOptions.None);
                    break;
                case PrivateKeyFormat.PKCS8:
                default:
                    keyPair.PrivateKey = Convert.ToBase64String(rsa.ExportPkcs8PrivateKey(), Base64FormattingOptions.None);
                    break;
            }

            switch (publicKeyFormat)
            {
                case PublicKeyFormat.PKCS1:
                    keyPair.PublicKey = Convert.ToBase64String(rsa.ExportRSAPublicKey(), Base64FormattingOptions.None);
                    break;
                case PublicKeyFormat.SPKI:
                default:
                    keyPair.PublicKey = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo(), Base64FormattingOptions.None);
                    break;
            }

            return keyPair;
        }
    }
}
