// net48 only: RSA.Create() as on net10.0. .NET Framework's default RSA (RSACryptoServiceProvider) has no OAEP with SHA-2
// and no PSS, and under Mono RSA.Create(2048) keeps a 1024-bit key. Registered as "RSA" when the assembly loads.
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;

namespace Torlador.Melbetro.Net48
{
    /// <summary>The RSA that RSA.Create() gives on net48: key size honoured; OAEP-SHA2 and PSS through BouncyCastle.</summary>
    public sealed class Net48Rsa : RSA
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() => CryptoConfig.AddAlgorithm(typeof(Net48Rsa), "RSA", "System.Security.Cryptography.RSA");

        private RSACryptoServiceProvider _rsa = new RSACryptoServiceProvider(2048);

        public override int KeySize
        {
            get => _rsa.KeySize;
            set
            {
                _rsa.Dispose();
                _rsa = new RSACryptoServiceProvider(value);
            }
        }

        public override KeySizes[] LegalKeySizes => _rsa.LegalKeySizes;
        public override RSAParameters ExportParameters(bool includePrivateParameters) => _rsa.ExportParameters(includePrivateParameters);
        public override void ImportParameters(RSAParameters parameters) => _rsa.ImportParameters(parameters);

        public override byte[] Encrypt(byte[] data, RSAEncryptionPadding padding) =>
            IsSha1OrPkcs1(padding) ? _rsa.Encrypt(data, padding) : Oaep(true, padding).ProcessBlock(data, 0, data.Length);

        public override byte[] Decrypt(byte[] data, RSAEncryptionPadding padding)
        {
            if (IsSha1OrPkcs1(padding)) return _rsa.Decrypt(data, padding);
            try
            {
                return Oaep(false, padding).ProcessBlock(data, 0, data.Length);
            }
            catch (InvalidCipherTextException ex)
            {
                throw new CryptographicException(ex.Message, ex);
            }
        }

        public override byte[] SignHash(byte[] hash, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
        {
            if (padding == RSASignaturePadding.Pkcs1) return _rsa.SignHash(hash, hashAlgorithm, padding);
            var signer = Pss(true, hashAlgorithm);
            signer.BlockUpdate(hash, 0, hash.Length);
            return signer.GenerateSignature();
        }

        public override bool VerifyHash(byte[] hash, byte[] signature, HashAlgorithmName hashAlgorithm, RSASignaturePadding padding)
        {
            if (padding == RSASignaturePadding.Pkcs1) return _rsa.VerifyHash(hash, signature, hashAlgorithm, padding);
            var signer = Pss(false, hashAlgorithm);
            signer.BlockUpdate(hash, 0, hash.Length);
            return signer.VerifySignature(signature);
        }

        protected override byte[] HashData(byte[] data, int offset, int count, HashAlgorithmName hashAlgorithm)
        {
            using (var hash = HashAlgorithm.Create(hashAlgorithm.Name)) return hash.ComputeHash(data, offset, count);
        }

        protected override byte[] HashData(Stream data, HashAlgorithmName hashAlgorithm)
        {
            using (var hash = HashAlgorithm.Create(hashAlgorithm.Name)) return hash.ComputeHash(data);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _rsa.Dispose();
            base.Dispose(disposing);
        }

        private static bool IsSha1OrPkcs1(RSAEncryptionPadding padding) => padding == RSAEncryptionPadding.Pkcs1 || padding == RSAEncryptionPadding.OaepSHA1;

        private ICipherParameters Key(bool forPrivate) => forPrivate
            ? DotNetUtilities.GetRsaKeyPair(ExportParameters(true)).Private
            : DotNetUtilities.GetRsaPublicKey(ExportParameters(false));

        /// <summary>OAEP with the padding's hash for both the label and MGF1, as .NET does</summary>
        private OaepEncoding Oaep(bool encrypt, RSAEncryptionPadding padding)
        {
            var oaep = new OaepEncoding(new RsaEngine(), DigestUtilities.GetDigest(padding.OaepHashAlgorithm.Name));
            oaep.Init(encrypt, encrypt ? new ParametersWithRandom(Key(false), new SecureRandom()) : Key(true));
            return oaep;
        }

        /// <summary>PSS over a given hash, salt as long as the hash, as .NET does</summary>
        private PssSigner Pss(bool sign, HashAlgorithmName hashAlgorithm)
        {
            var signer = PssSigner.CreateRawSigner(new RsaBlindedEngine(), DigestUtilities.GetDigest(hashAlgorithm.Name));
            signer.Init(sign, sign ? new ParametersWithRandom(Key(true), new SecureRandom()) : Key(false));
            return signer;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
