/*
 * Hash choice for signing and verifying; the providers map anything but SHA1 to SHA256.
 */
namespace Torlador.Melbetro.Security
{
    public enum RSAAlgorithmType
    {
        SHA1,
        SHA256
    }
}
