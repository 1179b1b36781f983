/*
 * Serializable holder for an RSA private and public key, tagged with a key, merchant key and usage
 * type.
 */
using System;

namespace Torlador.Melbetro.SAAS.Entities
{
    [Serializable]
    class RsaKeyPairInfo : IRsaKeyPair
    {
        public string Key { get; set; }

        public string MerchKey { get; set; }

        public string UsageType { get; set; }

        public string PrivateKey { get; set; }

        public string PublicKey { get; set; }
    }
}
