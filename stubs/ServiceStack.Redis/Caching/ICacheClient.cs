// Stand-in for ServiceStack.Caching.ICacheClient: the cache members of a Redis client (values kept as JSON).
using System;
using System.Collections.Generic;

namespace ServiceStack.Caching
{
    public interface ICacheClient : IDisposable
    {
        /// <summary>Stores the value only if the key is not there yet.</summary>
        bool Add<T>(string key, T value);
        bool Add<T>(string key, T value, DateTime expiresAt);
        bool Add<T>(string key, T value, TimeSpan expiresIn);

        /// <summary>Stores the value, over what the key held.</summary>
        bool Set<T>(string key, T value);
        bool Set<T>(string key, T value, DateTime expiresAt);
        bool Set<T>(string key, T value, TimeSpan expiresIn);

        /// <summary>Stores the value only if the key is there.</summary>
        bool Replace<T>(string key, T value);
        bool Replace<T>(string key, T value, DateTime expiresAt);
        bool Replace<T>(string key, T value, TimeSpan expiresIn);

        /// <summary>The value, or the type's default for a missing key.</summary>
        T Get<T>(string key);

        /// <summary>Every key asked for, with the type's default for those that are missing.</summary>
        IDictionary<string, T> GetAll<T>(IEnumerable<string> keys);

        void SetAll<T>(IDictionary<string, T> values);

        bool Remove(string key);

        void RemoveAll(IEnumerable<string> keys);

        long Increment(string key, uint amount);

        long Decrement(string key, uint amount);

        /// <summary>The time left, or null for a missing key or one that does not expire.</summary>
        TimeSpan? GetTimeToLive(string key);
    }
}
