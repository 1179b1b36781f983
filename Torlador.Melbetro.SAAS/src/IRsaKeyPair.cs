/*
 * Read-only RSA key pair for a merchant and a usage type, holding both keys.
 */
namespace Torlador.Melbetro.SAAS
{
    public interface IRsaKeyPair
    {
        string Key { get; }
        string MerchKey { get; }
        string UsageType { get; }
        string PrivateKey { get; }
        string PublicKey { get; }
    }
}
