/*
 * Manages client RSA key pairs. It looks them up by key, or by host key and usage type, and
 * accepts uploaded public key content. It can also export an encrypted public key for a host, and
 * lists or removes expired pairs for each usage type.
 */
using Torlador.Melbetro.Account.Models;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Attributes;

namespace Torlador.Melbetro.Account.Core
{
    internal interface IClientKeyPairService : IService
    {
        ClientRsaKeyPair GetRsaKeyPair();
        ClientRsaKeyPair GetRsaKeyPair(string key);
        ClientRsaKeyPair GetRsaKeyPairByHostKey(string hostKey, RsaUsageType usageType);

        ClientRsaKeyPair UploadPublicKey(string hostKey, string fileContent);

        string GetEncryptedPublicKey(string hostKey, ClientRsaKeyPair keyPair);

        ClientRsaKeyPair[] GetExpiredObjects(RsaUsageType usageType);

        int RemoveExpiredObjects(RsaUsageType usageType);
    }
}
