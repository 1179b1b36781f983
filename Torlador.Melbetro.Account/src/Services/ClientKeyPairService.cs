/*
 * Manages RSA key pairs stored as ClientRsaKeyPair records and uses them to decrypt client
 * requests. A single shared ForRequest pair with an empty host key is created on demand and kept
 * for 15 days. Per-host ForResponse records hold public keys that clients upload. RequestDecrypt
 * looks up a pair by its key and otherwise falls back to the shared pair. Expired records can be
 * listed, and they are deleted once they are a day past expiry.
 */
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Torlador.Melbetro.Account.Core;
using Torlador.Melbetro.Account.Models;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Extensions;
using Torlador.Melbetro.ORM.BizModel;
using Torlador.Melbetro.ORM.Core;
using Torlador.Melbetro.Security;
using Torlador.Melbetro.WebApi.Security;

namespace Torlador.Melbetro.Account.Services;
using Exception = System.Exception;

/// <summary>
/// 客户端密钥对服务
/// </summary>
internal class ClientKeyPairService : BizBaseService, IClientKeyPairService, IRequestDecryptService
{
    /// <summary>
    /// Registered as a singleton, so one instance serves every caller; DbSession is re-read from
    /// configuration on each access rather than cached.
    /// </summary>
    public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    protected override IDBSession DbSession => Config.GetConfig().DbSession;

    public ClientKeyPairService() : base(false) { }

    public override IMonitorInfo GetMonitorInfo()
    {
        return new MonitorInfo(this);
    }

    /// <summary>
    /// 获取用户端加密客户端请求数据的密钥对
    /// </summary>
    /// <returns></returns>
    public ClientRsaKeyPair GetRsaKeyPair()
    {
        // Only an unexpired pair with an empty host key counts as the shared request pair;
        // ExpireAt is compared as a ToLongTimeStamp value.
        var rsaKeyPair = GetObject<ClientRsaKeyPair>(null,
            p => p.ForClientHostKey == "" &&
            p.UsageType == RsaUsageType.ForRequest &&
            p.ExpireAt > DateTime.Now.ToLongTimeStamp());
        if (rsaKeyPair == null)
        {
            // When none is valid, a new 2048-bit pair is generated and stored with a 15-day
            // lifetime, so later calls reuse it until it expires.
            var encSvc = ServicesContainer.GetService<IEncryptService>();
            var key = encSvc!.GeneratRASKeyPair(2048);
            rsaKeyPair = new ClientRsaKeyPair()
            {
                UsageType = RsaUsageType.ForRequest,
                PublicKey = key.PublicKey,
                PublicKeyFormat = key.PublicKeyFormat,
                PrivateKey = key.PrivateKey,
                PrivateKeyFormat = key.PrivateKeyFormat,
                ForClientHostKey = "",
                ExpireAt = DateTime.Now.AddDays(15).ToLongTimeStamp()
            };
            rsaKeyPair.SetState(ObjectStateType.Add);
            SaveObject(null, rsaKeyPair);
        }
        return rsaKeyPair;
    }

    /// <summary>
    /// 获取用户端加密数据的密钥对
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public ClientRsaKeyPair GetRsaKeyPair(string key)
    {
        // Lookup is by record key with no expiry filter, so a client holding an older key id can
        // still resolve that pair until RemoveExpiredObjects deletes it.
        return GetObject<ClientRsaKeyPair>(null, key);
    }

    public ClientRsaKeyPair GetRsaKeyPairByHostKey(string hostKey, RsaUsageType usageType)
    {
        return GetObject<ClientRsaKeyPair>(null, p => p.ForClientHostKey == hostKey && p.UsageType == usageType && p.ExpireAt > DateTime.Now.ToLongTimeStamp());
    }

    public string GetEncryptedPublicKey(string hostKey, ClientRsaKeyPair keyPair)
    {
        if (string.IsNullOrEmpty(hostKey))
            throw new ArgumentNullException(nameof(hostKey));
        var strKey = keyPair.PublicKey;
        var index = 0;
        // Searches the public key for the first two-character window of hostKey that occurs in it.
        // For example, with hostKey "ab12", "ab" is tried first; if only "12" is present (say at
        // index 5), the characters at 7 and 8 are each raised by one code point.
        var strToFind = hostKey.Substring(index, 2);
        var returnIndex = strKey!.IndexOf(strToFind);
        while (returnIndex < 0 && index < hostKey.Length - 2)
        {
            index++;
            strToFind = hostKey.Substring(index, 2);
            returnIndex = strKey.IndexOf(strToFind);
        }
        // The two characters after the match are altered only when the match starts before the
        // last 20 characters of the key; otherwise the key is returned unchanged.
        if (returnIndex < strKey.Length - 20)
        {
            strKey = strKey[..(returnIndex + strToFind.Length)] + ((char)(strKey[returnIndex + strToFind.Length] + 1)) + ((char)(strKey[returnIndex + strToFind.Length + 1] + 1)) + strKey[(returnIndex + strToFind.Length + 2)..];
        }
        return strKey;
    }


    /// <summary>
    /// 上传服务器端公钥
    /// </summary>
    /// <param name="hostKey"></param>
    /// <param name="fileContent"></param>
    /// <returns></returns>
    public ClientRsaKeyPair UploadPublicKey(string hostKey, string fileContent)
    {
        var svrKey = GetObject<ClientRsaKeyPair>(null,
            p => p.ForClientHostKey == hostKey &&
            p.UsageType == RsaUsageType.ForResponse &&
            p.ExpireAt > DateTime.Now.ToLongTimeStamp());
        if (svrKey == null)
        {
            // A new response record stores no private key, because only the uploaded public key is
            // kept.
            svrKey = new ClientRsaKeyPair()
            {
                UsageType = RsaUsageType.ForResponse,
                PrivateKey = "",
                ForClientHostKey = hostKey,
                ExpireAt = DateTime.Now.AddDays(15).ToLongTimeStamp()
            };
            svrKey.SetState(ObjectStateType.Add);
        }
        else
        {
            // Re-uploading for an existing unexpired record renews it for another 15 days instead
            // of adding a second record.
            svrKey.ExpireAt = DateTime.Now.AddDays(15).ToLongTimeStamp();
            svrKey.SetState(ObjectStateType.Modified);
        }
        svrKey.PublicKey = fileContent;
        // The uploaded content is always stored as XML format, whatever it contains.
        svrKey.PublicKeyFormat = PublicKeyFormat.Xml;
        SaveObject(null, svrKey);
        return svrKey;
    }

    public ClientRsaKeyPair[] GetExpiredObjects(RsaUsageType usageType)
    {
        // Returns an empty array instead of null when nothing matches.
        var objs = GetObjects<ClientRsaKeyPair>(null, p => p.ExpireAt < DateTime.Now.ToLongTimeStamp() && p.UsageType == usageType);
        return objs != null ? objs : Array.Empty<ClientRsaKeyPair>();
    }

    public int RemoveExpiredObjects(RsaUsageType usageType)
    {
        var result = 0;
        try
        {
            result = GetDBOperator<ClientRsaKeyPair>()
                .Delete()
                .Where(p => p.ExpireAt < DateTime.Now.AddDays(-1).ToLongTimeStamp() && p.UsageType == usageType)
                .Execute<int>();
        }
        catch (Exception)
        {
        }
        return result;
    }

    /// <summary>
    /// 解密客户端请求
    /// </summary>
    /// <param name="requestData"></param>
    /// <param name="rsakey"></param>
    /// <returns></returns>
    public string RequestDecrypt(string requestData, string rsakey)
    {
        ClientRsaKeyPair? keyPair = null;
        if (!string.IsNullOrEmpty(rsakey))
        {
            keyPair = GetObject<ClientRsaKeyPair>(null, rsakey);
        }
        // Falls back to the shared request pair when rsakey is empty or unknown, which can create
        // that pair.
        keyPair ??= GetRsaKeyPair();
        if (keyPair != null)
        {
            var encSvc = GetService<IEncryptService>();
            // The padding must match the OAEP SHA-256 encryption the client used, or decryption
            // fails.
            return encSvc.RsaDecrypt(requestData, keyPair.PrivateKey, keyPair.PrivateKeyFormat, RSAEncryptionPadding.OaepSHA256);
        }
        return requestData;
    }
    /// <summary>
    /// 解密客户端请求([RequestEncrypt]的ActionFilter按此调用)
    /// </summary>
    string IRequestDecryptService.RequestDecrypt(string requestHostAddress, string requestData, string rsakey)
    {
        // The request host address is ignored; only the data and the key id take part in
        // decryption.
        return RequestDecrypt(requestData, rsakey);
    }

    public async Task<string> ResponeEncryptAsync(string responeData, string hostKey, string clientIp, HttpContext context)
    {
        var accountSvc = GetService<IAccountAdapterService>();
        // The client-app lookup is awaited, and responeData is then returned as passed in.
        var app = await accountSvc.GetClientAppAsync(context);
        return responeData;
    }
}
