/*
 * Declares string-value operations on keys: set with expiry, get, get a range, get-and-set, read a
 * bit and fetch several keys at once.
 */
using ServiceStack.Redis;
using System;

namespace Torlador.Melbetro.Redis
{
    public interface IRedisClientStringService : IRedisClientTransaction
    {
        void Set(string key, string value, TimeSpan expireIn);

        string Get(string key);
        string GetRange(string key, int start, int end);

        string GetAndSet(string key, string value);
        byte[] GetBit(string key, int offset);
        string[] MGet(params string[] keys);
    }
    
}
