using System;
using System.Collections.Generic;

namespace Torlador.Melbetro.Redis
{
    /// <summary>
    /// Cache operations of the Redis client (GetCacheService); values are stored by key, with an
    /// absolute or relative expiry.
    /// </summary>
    public interface IRedisClientCache : IRedisClientTransaction
    {
        bool Add<T>(string key, T value);
        bool Add<T>(string key, T value, DateTime expiresAt);
        bool Add<T>(string key, T value, TimeSpan expiresIn);

        bool Set<T>(string key, T value);
        bool Set<T>(string key, T value, DateTime expiresAt);
        bool Set<T>(string key, T value, TimeSpan expiresIn);

        bool Replace<T>(string key, T value);
        bool Replace<T>(string key, T value, DateTime expiresAt);
        bool Replace<T>(string key, T value, TimeSpan expiresIn);

        T Get<T>(string key);
        IDictionary<string, T> GetAll<T>(IEnumerable<string> keys);
        void SetAll<T>(IDictionary<string, T> values);

        long Increment(string key, uint amount);
        long Decrement(string key, uint amount);

        bool Remove(string key);
        void RemoveAll(IEnumerable<string> keys);

        TimeSpan? GetTimeToLive(string key);
        void Clear();
    }
}
