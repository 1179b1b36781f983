/*
 * Read-only RSA public key for a merchant and usage type, with no private key.
 */
namespace Torlador.Melbetro.SAAS
{
    public interface IRsaPublicKey
    {
        string Key { get; }
        string MerchKey { get; }
        string UsageType { get; }
        string PublicKey { get; }
    }
}
