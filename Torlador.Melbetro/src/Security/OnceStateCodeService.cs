using Torlador.Melbetro.Core;
using Torlador.Melbetro.Helpers;

namespace Torlador.Melbetro.Security;

/// <summary>
/// 一次性流水号服务
/// <para>Codes live in this process, per channel name, until they are checked once or expire.
/// The state is the HMAC-SHA256 signature (with the service key) of channel, once and expiry.
/// Encrypted payloads carry their own once/state pair and decrypt only once, before it expires.
/// Payload keys of any length are turned into the 32-character AES key by MD5.</para>
/// </summary>
public class OnceStateCodeService : BaseService, IOnceStateCodeService
{
    private readonly string _key;
    private readonly EncryptService _encrypt = new EncryptService();
    private readonly ConcurrentDictionary<string, OnceStateCode> _codes = new ConcurrentDictionary<string, OnceStateCode>();

    public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

    /// <summary>
    /// 创建服务
    /// </summary>
    /// <param name="key">签名密钥</param>
    public OnceStateCodeService(string key) : base(false)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException(nameof(key));
        }
        _key = key;
    }

    public override IMonitorInfo GetMonitorInfo()
    {
        return new MonitorInfo(this);
    }

    public string GetKey()
    {
        return _key;
    }

    public OnceStateCode GenerateStateCode(string cacheChannelName, int length = 6, int minutes = 30, bool useNum = true, bool useLow = true, bool useUpp = true)
    {
        return GenerateStateCode(cacheChannelName, length, DateTime.Now.AddMinutes(minutes), useNum, useLow, useUpp);
    }

    public OnceStateCode GenerateStateCode(string cacheChannelName, int length, DateTime expireAt, bool useNum = true, bool useLow = true, bool useUpp = true)
    {
        var now = DateTime.Now;
        foreach (var item in _codes.Where(p => p.Value.ExpireAt <= now).ToArray())
        {
            _codes.TryRemove(item);
        }
        OnceStateCode code;
        do
        {
            var once = StringHelper.GetRandomString(length, useNum, useLow, useUpp);
            code = new OnceStateCode(once, GenerateSignature($"{cacheChannelName}\n{once}\n{expireAt.Ticks}"), expireAt);
        }
        while (!_codes.TryAdd(StoreKey(cacheChannelName, code.Once), code));
        return code;
    }

    public bool CheckStateCode(string cacheChannelName, string once, string state, bool ignoreCase = false)
    {
        if (string.IsNullOrEmpty(once) || !_codes.TryRemove(StoreKey(cacheChannelName, once), out var code))
        {
            return false;
        }
        return code.ExpireAt > DateTime.Now
            && string.Equals(code.State, state, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }

    public string GenerateSignature(string originStr)
    {
        return _encrypt.HmacSHA256(originStr ?? "", _key);
    }

    public string EncryptCode(string originStr, string key)
    {
        return _encrypt.AesEncrypt(originStr ?? "", _encrypt.MD5(key ?? ""));
    }

    public string DecryptCode(string encryptStr, string key)
    {
        return _encrypt.AesDecrypt(encryptStr, _encrypt.MD5(key ?? ""));
    }

    public string EncryptJson(JsonObject data, string key, string cacheChannelName, int length = 6, int minutes = 30)
    {
        return EncryptJson(data, key, cacheChannelName, length, DateTime.Now.AddMinutes(minutes));
    }

    public string EncryptJson(JsonObject data, string key, string cacheChannelName, int length, DateTime expireAt)
    {
        return EncryptPayload((data ?? new JsonObject()).ToString(false), key, cacheChannelName, length, expireAt);
    }

    public JsonObject DecryptJson(string code, string key, string cacheChannelName)
    {
        var payload = DecryptPayload(code, key, cacheChannelName);
        return payload == null ? null : JsonHelper.FormatJsonString(payload);
    }

    public string EncryptObject<T>(T data, string key, string cacheChannelName, int length = 6, int minutes = 30) where T : class, new()
    {
        return EncryptObject(data, key, cacheChannelName, length, DateTime.Now.AddMinutes(minutes));
    }

    public string EncryptObject<T>(T data, string key, string cacheChannelName, int length, DateTime expireAt) where T : class, new()
    {
        return EncryptPayload(JsonSerializer.Serialize(data), key, cacheChannelName, length, expireAt);
    }

    public T DecryptObject<T>(string code, string key, string cacheChannelName) where T : class, new()
    {
        var payload = DecryptPayload(code, key, cacheChannelName);
        return payload == null ? null : JsonSerializer.Deserialize<T>(payload);
    }

    private string EncryptPayload(string payload, string key, string cacheChannelName, int length, DateTime expireAt)
    {
        var code = GenerateStateCode(cacheChannelName, length, expireAt);
        return EncryptCode(JsonSerializer.Serialize(new[] { code.Once, code.State, payload }), key);
    }

    /// <summary>
    /// The payload, or null when the code does not decrypt with the key, was used already or has expired.
    /// </summary>
    private string DecryptPayload(string code, string key, string cacheChannelName)
    {
        string[] parts;
        try
        {
            parts = JsonSerializer.Deserialize<string[]>(DecryptCode(code, key));
        }
        catch (System.Exception ex) when (ex is FormatException || ex is CryptographicException || ex is JsonException)
        {
            return null;
        }
        if (parts == null || parts.Length != 3 || !CheckStateCode(cacheChannelName, parts[0], parts[1]))
        {
            return null;
        }
        return parts[2];
    }

    private static string StoreKey(string cacheChannelName, string once)
    {
        return (cacheChannelName ?? "") + "\n" + once;
    }
}
