// net48 only: net10.0's RSA key import/export (PKCS#1, PKCS#8, encrypted PKCS#8, SubjectPublicKeyInfo), through BouncyCastle.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Torlador.Melbetro.Net48
{
    internal static class RsaKeyExtensions
    {
        public static byte[] ExportRSAPrivateKey(this RSA rsa)
        {
            var k = PrivateKey(rsa);
            return new RsaPrivateKeyStructure(k.Modulus, k.PublicExponent, k.Exponent, k.P, k.Q, k.DP, k.DQ, k.QInv).GetDerEncoded();
        }

        public static byte[] ExportPkcs8PrivateKey(this RSA rsa) => PrivateKeyInfoFactory.CreatePrivateKeyInfo(PrivateKey(rsa)).GetDerEncoded();

        public static byte[] ExportRSAPublicKey(this RSA rsa)
        {
            var k = DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false));
            return new RsaPublicKeyStructure(k.Modulus, k.Exponent).GetDerEncoded();
        }

        public static byte[] ExportSubjectPublicKeyInfo(this RSA rsa) =>
            SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false))).GetDerEncoded();

        public static void ImportRSAPrivateKey(this RSA rsa, ReadOnlySpan<byte> source, out int bytesRead) => Import(rsa, source, out bytesRead, obj =>
        {
            var s = RsaPrivateKeyStructure.GetInstance(obj);
            return new RsaPrivateCrtKeyParameters(s.Modulus, s.PublicExponent, s.PrivateExponent, s.Prime1, s.Prime2, s.Exponent1, s.Exponent2, s.Coefficient);
        });

        public static void ImportPkcs8PrivateKey(this RSA rsa, ReadOnlySpan<byte> source, out int bytesRead) =>
            Import(rsa, source, out bytesRead, obj => PrivateKeyFactory.CreateKey(PrivateKeyInfo.GetInstance(obj)));

        public static void ImportEncryptedPkcs8PrivateKey(this RSA rsa, string password, ReadOnlySpan<byte> source, out int bytesRead) =>
            Import(rsa, source, out bytesRead, obj => PrivateKeyFactory.DecryptKey((password ?? "").ToCharArray(), EncryptedPrivateKeyInfo.GetInstance(obj)));

        public static void ImportRSAPublicKey(this RSA rsa, ReadOnlySpan<byte> source, out int bytesRead) => Import(rsa, source, out bytesRead, obj =>
        {
            var s = RsaPublicKeyStructure.GetInstance(obj);
            return new RsaKeyParameters(false, s.Modulus, s.PublicExponent);
        });

        public static void ImportSubjectPublicKeyInfo(this RSA rsa, ReadOnlySpan<byte> source, out int bytesRead) =>
            Import(rsa, source, out bytesRead, obj => PublicKeyFactory.CreateKey(SubjectPublicKeyInfo.GetInstance(obj)));

        private static RsaPrivateCrtKeyParameters PrivateKey(RSA rsa) => (RsaPrivateCrtKeyParameters)DotNetUtilities.GetRsaKeyPair(rsa.ExportParameters(true)).Private;

        private static void Import(RSA rsa, ReadOnlySpan<byte> source, out int bytesRead, Func<Asn1Object, AsymmetricKeyParameter> toKey)
        {
            var obj = Read(source, out bytesRead);
            RSAParameters parameters;
            try
            {
                var key = toKey(obj);
                parameters = key is RsaPrivateCrtKeyParameters priv ? DotNetUtilities.ToRSAParameters(priv)
                    : key is RsaKeyParameters pub && !pub.IsPrivate ? DotNetUtilities.ToRSAParameters(pub)
                    : throw new CryptographicException("The key is not an RSA key.");
            }
            catch (System.Exception ex) when (!(ex is CryptographicException))
            {
                throw new CryptographicException("ASN1 corrupted data.", ex);
            }
            rsa.ImportParameters(parameters);
        }

        /// <summary>The first ASN.1 value of source; bytesRead is its encoded length, as net10.0 reports it.</summary>
        private static Asn1Object Read(ReadOnlySpan<byte> source, out int bytesRead)
        {
            try
            {
                using (var stream = new MemoryStream(source.ToArray()))
                using (var input = new Asn1InputStream(stream))
                {
                    var obj = input.ReadObject() ?? throw new CryptographicException("ASN1 corrupted data.");
                    bytesRead = (int)stream.Position;
                    return obj;
                }
            }
            catch (System.Exception ex) when (!(ex is CryptographicException))
            {
                throw new CryptographicException("ASN1 corrupted data.", ex);
            }
        }
    }
}
