using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Security;
using Xunit;

namespace Tests.P013;

[Collection(P013App.Name)]
public class EncryptTests
{
    private readonly IEncryptService _encrypt = ServicesContainer.GetService<IEncryptService>();

    [Fact]
    public void AesMd5AndHmacGiveTheStandardResults()
    {
        var key = "0123456789abcdef0123456789abcdef";
        var cipher = _encrypt.AesEncrypt("你好, world", key);
        Assert.Equal("你好, world", _encrypt.AesDecrypt(cipher, key));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", _encrypt.MD5("abc"));
        // RFC 4231 test case 2
        Assert.Equal(Convert.ToBase64String(Convert.FromHexString("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843")),
            _encrypt.HmacSHA256("what do ya want for nothing?", "Jefe"));
    }

    [Theory]
    [InlineData(PrivateKeyFormat.PKCS8, PublicKeyFormat.SPKI)]
    [InlineData(PrivateKeyFormat.PKCS1, PublicKeyFormat.PKCS1)]
    public void RsaKeyPairsEncryptAndSign(PrivateKeyFormat privateFormat, PublicKeyFormat publicFormat)
    {
        var pair = _encrypt.GeneratRASKeyPair(2048, privateFormat, publicFormat);

        var cipher = _encrypt.RsaEncrypt("secret", pair.PublicKey, publicFormat, RSAPaddingMode.OAEP, RSAHashAlgorithmType.SHA256);
        Assert.Equal("secret", _encrypt.RsaDecrypt(cipher, pair.PrivateKey, privateFormat, RSAPaddingMode.OAEP, RSAHashAlgorithmType.SHA256));
        var sign = _encrypt.RsaSign("data", pair.PrivateKey, privateFormat, RSASignaturePadding.Pkcs1);
        Assert.True(_encrypt.RsaVerifySign("data", sign, pair.PublicKey, publicFormat, RSASignaturePadding.Pkcs1));
        Assert.False(_encrypt.RsaVerifySign("other", sign, pair.PublicKey, publicFormat, RSASignaturePadding.Pkcs1));
    }

    [Fact]
    public void AnEncryptedPkcs8KeyImportsWithItsPassword()
    {
        using var rsa = RSA.Create(2048);
        var key = Convert.ToBase64String(rsa.ExportEncryptedPkcs8PrivateKey("p013", new PbeParameters(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 1000)));

        var sign = new RASPrivateKeyProvider(key, PrivateKeyFormat.EncryptedPKCS8, password: "p013").Sign("data", RSASignaturePadding.Pkcs1);
        Assert.True(rsa.VerifyData(System.Text.Encoding.UTF8.GetBytes("data"), Convert.FromBase64String(sign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        var cipher = Convert.ToBase64String(rsa.Encrypt(System.Text.Encoding.UTF8.GetBytes("secret"), RSAEncryptionPadding.OaepSHA256));
        Assert.Equal("secret", new RSAPrivateKeyProvider(key, PrivateKeyFormat.EncryptedPKCS8, password: "p013").Decrypt(cipher, RSAEncryptionPadding.OaepSHA256));
    }
}
