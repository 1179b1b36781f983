/*
 * Makes short one-time state codes kept in a named cache channel, and encrypts strings, JSON or
 * objects with a key. The encrypt calls take the same length and expiry options as the code calls.
 * Each Generate and Encrypt call has a minutes form and a DateTime expireAt form. CheckStateCode,
 * DecryptJson and DecryptObject take a cache channel name as well.
 */
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Security;

public interface IOnceStateCodeService : Core.IService
{

    string GetKey();
    OnceStateCode GenerateStateCode(string cacheChannelName, int length = 6, int minutes = 30, bool useNum = true, bool useLow = true, bool useUpp = true);
    OnceStateCode GenerateStateCode(string cacheChannelName, int length, DateTime expireAt, bool useNum = true, bool useLow = true, bool useUpp = true);
    bool CheckStateCode(string cacheChannelName, string once, string state, bool ignoreCase = false);

    string GenerateSignature(string originStr);
    string EncryptCode(string originStr, string key);
    string DecryptCode(string encryptStr, string key);
    string EncryptJson(JsonObject data, string key, string cacheChannelName, int length = 6, int minutes = 30);
    string EncryptJson(JsonObject data, string key, string cacheChannelName, int length, DateTime expireAt);
    JsonObject DecryptJson(string code, string key, string cacheChannelName);
    string EncryptObject<T>(T data, string key, string cacheChannelName, int length = 6, int minutes = 30) where T : class, new();
    string EncryptObject<T>(T data, string key, string cacheChannelName, int length, DateTime expireAt) where T : class, new();
    T DecryptObject<T>(string code, string key, string cacheChannelName) where T : class, new();
}
