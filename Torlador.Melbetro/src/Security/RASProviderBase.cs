/*
 * Empty common base for RASPublicKeyProvider and RASPrivateKeyProvider.
 */
using System.Security.Cryptography;

namespace Torlador.Melbetro.Security
{
    public class RASProviderBase
    {

        public RASProviderBase()
        {
        }
    }
}
