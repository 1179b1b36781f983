/*
 * Exposes an RSA public key with its key and merchant key; those three have private setters, so
 * outside code cannot assign them directly, while UsageType stays publicly settable.
 */
using System.Security.Cryptography;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;

namespace Torlador.Melbetro.SAAS.Entities
{
    public class RsaPublicKeyInfo : IRsaPublicKey
    {
        public string Key { get; private set; }

        public string MerchKey { get; private set; }

        public string PublicKey { get; private set; }

        public string UsageType { get; set; }
    }
}
