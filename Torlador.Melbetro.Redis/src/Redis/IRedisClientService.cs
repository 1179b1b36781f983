/*
 * Declares a database-level service with several jobs. It selects a database, stores, reads and
 * deletes typed objects with expiry, lists keys by pattern, and saves or flushes. It also hands
 * out narrower services for strings, hashes, lists, sets, sorted sets, scripts, HyperLogLog,
 * publish/subscribe and caching.
 */
using System;
using System.Linq.Expressions;
using ServiceStack.Redis;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Redis
{
    public interface IRedisClientService : IService
    {
        void SelectDb(long id);

        void Store<T>(T obj, TimeSpan expireIn);

        string UnrKey<T>(T obj);

        void Delete<T>(T obj);

        void Delete(string key);

        void Set<T>(string key, T obj, TimeSpan expireIn);

        /// <summary>
        /// Takes the key as object, unlike Set and Delete, which take a string.
        /// </summary>
        T Get<T>(object key);

        T[] GetAll<T>();

        void Save(bool async = false);

        void FlushAll();

        string[] GetKeys(string pattern);

        IRedisClientStringService GetStringService();

        IRedisClientHashService GetHashService();

        IRedisClientListService GetListService();

        IRedisClientSetService GetSetService();

        IRedisClientZSetService GetZSetService();

        IRedisClientLuaScriptService GetTransactionService();

        IRedisClientLuaScriptService GetLuaScriptService();

        IRedisClientHyperLogLogService GetHyperLogLogService();

        IRedisClienPubSubService GetPubSubService();
        IRedisClientCache GetCacheService();
    }
}
