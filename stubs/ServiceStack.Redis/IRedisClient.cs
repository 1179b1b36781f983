// Stand-in for ServiceStack.Redis.IRedisClient: one client of a PooledRedisClientManager.
using System.Collections.Generic;
using ServiceStack.Caching;
using ServiceStack.Redis.Generic;

namespace ServiceStack.Redis
{
    public interface IRedisClient : ICacheClient
    {
        /// <summary>The database the client works on (SELECT).</summary>
        long Db { get; set; }

        /// <summary>A client that keeps values of type T, by their Id and in lists.</summary>
        IRedisTypedClient<T> As<T>();

        /// <summary>The key an entity is stored under: urn:TypeName:Id.</summary>
        string UrnKey<T>(T value);

        void SetValue(string key, string value);

        void SetValue(string key, string value, System.TimeSpan expireIn);

        string GetValue(string key);

        /// <summary>Keys matching a pattern (* any characters, ? one, [..] a set).</summary>
        List<string> GetKeysByPattern(string pattern);

        List<string> GetAllKeys();

        /// <summary>Empties every database of the server.</summary>
        void FlushAll();

        /// <summary>Writes the data set to disk and waits for it (SAVE).</summary>
        void Save();

        /// <summary>Starts writing the data set to disk in the background (BGSAVE).</summary>
        void SaveAsync();
    }
}
