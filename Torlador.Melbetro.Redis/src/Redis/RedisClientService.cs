/*
 * Exposes one Redis connection configuration (Hosts plus DbId) through many service interfaces,
 * and each GetXxxService getter hands back this same object, so callers such as RedisCacheProvider
 * reach every operation on one instance. Operations share no connection or client; the only state
 * they share is Hosts, fixed by a constructor, and DbId, read afresh by every call and changed by
 * SelectDb. Each operation maps to one ServiceStack.Redis client call: typed calls through
 * client.As<T>() for objects and lists, and plain client calls for strings, counters and the cache
 * interface. Because the instance is a singleton, a SelectDb call redirects every caller's later
 * operations.
 */
using System;
using System.Linq;
using Torlador.Melbetro.Core;
using ServiceStack.Redis;
using ServiceStack.Caching;
using System.Collections.Generic;
using ServiceStack.Redis.Generic;

namespace Torlador.Melbetro.Redis
{
    /// <summary>
    /// Represents the redis client service.
    /// </summary>
    public class RedisClientService : BaseService, IRedisClientService, IRedisClientStringService, IRedisClientListService, IRedisClientCache,
        IRedisClientHashService, IRedisClientSetService, IRedisClientZSetService, IRedisClientLuaScriptService, IRedisClientHyperLogLogService, IRedisClienPubSubService
    {
        /// <summary>
        /// Redis database index passed to each pool as its initial database; set by a constructor
        /// and replaced by SelectDb.
        /// </summary>
        public long DbId { get; private set; }
        /// <summary>
        /// Passed as both the read-write and the read-only host list of each pool, and its length
        /// sets the pool sizes in GetConfig.
        /// </summary>
        public string[] Hosts { get; private set; }
        /// <summary>
        /// Each host string is passed straight to the pooled manager, so its format must be one
        /// that manager accepts.
        /// </summary>
        public RedisClientService(long dbId = 0, params string[] hosts) : base(false)
        {
            // The default of 0 selects the first Redis database.
            this.DbId = dbId;
            // Called with only dbId, hosts is an empty array, so GetConfig then computes pool
            // sizes of 0.
            this.Hosts = hosts;
        }
        /// <summary>
        /// Builds exactly one host entry, so GetConfig gives this form pool sizes of 5 for reads
        /// and 5 for writes.
        /// </summary>
        public RedisClientService(string host, int port, string password = null, long dbId = 0) : base(false)
        {
            // Stored before any connection is made; nothing here contacts the server.
            this.DbId = dbId;
            // The host string has the form password@host:port; with a null password it starts with
            // "@".
            this.Hosts = new string[] { string.Format("{0}@{1}:{2}", password, host, port) };
        }
        /// <summary>
        /// Called once for every operation, so the static flag is set again on each call and the
        /// sizes track Hosts.Length; with three hosts both pools get 3 * 5 = 15 clients. AutoStart
        /// lets the manager hand out clients straight after construction, which every method here
        /// relies on.
        /// </summary>
        private RedisClientManagerConfig GetConfig()
        {
            // This sets a process-wide static, so it affects every Redis client in the process,
            // not only this service.
            RedisConfig.VerifyMasterConnections = false;
            //单机只读分库
            return new RedisClientManagerConfig
            {
                MaxWritePoolSize = this.Hosts.Length * 5,
                MaxReadPoolSize = this.Hosts.Length * 5,
                AutoStart = true,
            };
        }
        /// <summary>
        /// Store the specified obj and expireIn time.
        /// </summary>
        /// <param name="obj">对象数据.</param>
        /// <param name="expireIn">缓存过期时间，TimeSpan.Zero为永不过期</param>
        /// <typeparam name="T">对象类型</typeparam>
        public void Store<T>(T obj, TimeSpan expireIn)
        {
            // Every call builds and disposes a whole pool for a single client, so no connection is
            // reused between calls.
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                // GetClient gives a read-write client, so reads as well as writes use the
                // read-write hosts.
                using ( var client = manager.GetClient() )
                {
                    // The typed client serializes T itself and derives the key from the object's
                    // id, so no key is passed to Store.
                    IRedisTypedClient<T> redis = client.As<T>();
                    // TimeSpan.Zero is the marker for no expiry; any other value, negative
                    // included, is passed on as the expiry.
                    if ( expireIn == TimeSpan.Zero )
                    {
                        redis.Store(obj);
                    }
                    else
                    {
                        redis.Store(obj, expireIn);
                    }
                }
            }
        }

        /// <summary>
        /// Us the n r key.
        /// </summary>
        /// <returns>The n r key.</returns>
        /// <param name="obj">对象.</param>
        /// <typeparam name="T">对象类型.</typeparam>
        public string UnrKey<T>(T obj)
        {
            // Opens a pool only to reach the client that computes the key.
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    // UrnKey builds the key from the object's type and id; it is the key that
                    // Store wrote and that Delete<T> removes, so callers can use it with the plain
                    // string members.
                    return client.UrnKey(obj);
                }
            }
        }
        /// <summary>
        /// Delete the specified obj.
        /// </summary>
        /// <param name="obj">指定的对象.</param>
        /// <typeparam name="T">对象类型.</typeparam>
        public void Delete<T>(T obj)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    // Removes the entry under the key derived from obj, the same one Store used,
                    // so obj needs the same id it had when stored.
                    client.As<T>().Delete(obj);
                }
            }
        }
        /// <summary>
        /// Delete the specified key.
        /// </summary>
        /// <param name="key">KEY.</param>

        public void Delete(string key)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    // The key is used as given with no type or id mapping, so a Store entry is
                    // removed here only when its full key, for example from UnrKey, is passed.
                    client.Remove(key);
                }
            }
        }
        public void FlushAll()
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    // FLUSHALL empties every database on the server, not only DbId, and it ignores
                    // any key pattern or cache group.
                    client.FlushAll();
                }
            }
        }
        /// <summary>
        /// 获取符合条件的keys
        /// </summary>
        /// <returns></returns>
        /// <param name="pattern">*代表匹配0个或者多个字符</param>
        public string[] GetKeys(string pattern)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    // Redis glob rules apply, so "?" and "[...]" are special as well as "*"; when
                    // no key matches, the result is an empty array, not null.
                    return client.GetKeysByPattern(pattern).ToArray();
                }
            }
        }

        /// <summary>
        /// Unlike Store, the caller picks the key, and the typed client serializes obj under
        /// exactly that key.
        /// </summary>
        public void Set<T>(string key, T obj, TimeSpan expireIn)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    // Only the value serializer comes from the typed client; the key is not
                    // changed.
                    IRedisTypedClient<T> redis = client.As<T>();
                    // Same rule as Store: TimeSpan.Zero stores the value without expiry.
                    if ( expireIn == TimeSpan.Zero )
                    {
                        redis.SetValue(key, obj);
                    }
                    else
                    {
                        redis.SetValue(key, obj, expireIn);
                    }
                }
            }
        }

        /// <summary>
        /// The object parameter is an id, not a full key: it pairs with Store&lt;T&gt;, which saved
        /// the object under its id, rather than with Set&lt;T&gt;, which uses the caller's raw key.
        /// </summary>
        public T Get<T>(object key)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    var redis = client.As<T>();
                    // The key is handed to the typed client as an id, so lookup uses that client's
                    // id-to-key mapping rather than the raw string.
                    return redis.GetById( key );
                }
            }
        }
  
        /// <summary>
        /// Takes no key or pattern; the typed client decides which stored objects of type T belong
        /// to the result.
        /// </summary>
        public T[] GetAll<T>()
        {
            using ( var manager=new PooledRedisClientManager(Hosts, Hosts, GetConfig(), DbId))
            {
                using ( var client=manager.GetClient())
                {
                    var redis = client.As<T>();
                    // Materialized inside the using blocks, so the data is fully read before the
                    // client is disposed.
                    return redis.GetAll().ToArray();
                }
            }
        }

        /// <summary>
        /// With the default false, the call blocks until the server has finished writing its
        /// snapshot.
        /// </summary>
        public void Save(bool @async = false)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    // The async branch starts a background save on the server and returns without
                    // waiting for it to finish.
                    if ( async )
                    {
                        client.SaveAsync();
                    }
                    else
                    {
                        client.Save();
                    }
                }
            }
        }
        /// <summary>
        /// Writes the string as it is, without the typed serializer, so the string Get below
        /// returns exactly what was written.
        /// </summary>
        void IRedisClientStringService.Set(string key, string value, TimeSpan expireIn)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    // Zero means no expiry here too, matching Set<T> and Store.
                    if ( expireIn == TimeSpan.Zero )
                    {
                        client.SetValue(key, value);
                    }
                    else
                    {
                        client.SetValue(key, value, expireIn);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the raw stored string, or null when the key has no value.
        /// </summary>
        string IRedisClientStringService.Get(string key)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.GetValue(key);
                }
            }
        }
        string IRedisClientStringService.GetRange(string key, int start, int end)
        {
            throw new NotImplementedException();
        }

        string IRedisClientStringService.GetAndSet(string key, string value)
        {
            throw new NotImplementedException();
        }

        byte[] IRedisClientStringService.GetBit(string key, int offset)
        {
            throw new NotImplementedException();
        }

        string[] IRedisClientStringService.MGet(params string[] keys)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Takes the head item. Used with PushToEnd this is a queue: after pushing 1, 2, 3 to the
        /// end, this returns 1. RedisCacheProvider.GetByFIFO comes here.
        /// </summary>
        T IRedisClientListService.PopFromBeginning<T>(string key)
        {
            using( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() ) 
                {
                    var list = client.As<T>();
                    // Lists[key] names the list through the typed client, so key is the list name
                    // and an empty list yields the type's default.
                    return list.PopItemFromList( list.Lists[key] );
                }
            }
        }

        /// <summary>
        /// Takes the tail item. After PushToEnd 1, 2, 3 this returns 3, so PushToEnd with
        /// PopFromEnd acts as a stack; RedisCacheProvider.GetByLIFO comes here.
        /// </summary>
        T IRedisClientListService.PopFromEnd<T>(string key)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    var list = client.As<T>();
                    return list.RemoveEndFromList( list.Lists[key] );
                }
            }
        }

        /// <summary>
        /// With no values the loop body never runs and the list is left unchanged, though a pool is
        /// still built and disposed.
        /// </summary>
        void IRedisClientListService.PushToBeginning<T>(string key, params T[] values)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    var list = client.As<T>();
                    // Items are prepended one by one, so the list ends up in reverse order of the
                    // array: pushing 1, 2, 3 leaves 3, 2, 1 at the head.
                    foreach( var item in values)
                    {
                        list.PrependItemToList( list.Lists[key], item );
                    }
                }
            }
        }

        /// <summary>
        /// Fills the list in the order that PopFromBeginning later drains it.
        /// </summary>
        void IRedisClientListService.PushToEnd<T>(string key, params T[] values)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    var list = client.As<T>();
                    foreach( var item in values)
                    {
                        // Appended one by one, so the array order is kept at the tail; each item
                        // is a separate round trip.
                        list.PushItemToList( list.Lists[key], item );
                    }
                }
            }
        }

        /// <summary>
        /// With source equal to destination, the list rotates by one item instead of moving it to
        /// another list.
        /// </summary>
        T IRedisClientListService.PopAndPush<T>(string source, string destination)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    // T is both the type read from source and the type written to destination, so
                    // both lists must hold the same serialized type.
                    var list = client.As<T>();
                    // The item is taken from one end of source and put on destination in one
                    // server step.
                    return list.PopAndPushItemBetweenLists( list.Lists[source], list.Lists[destination] );
                }
            }
        }
        /// <summary>
        /// All service getters return this same instance, so the class must implement every
        /// returned interface.
        /// </summary>
        public IRedisClientStringService GetStringService()
        {
            return this;
        }
        public IRedisClientHashService GetHashService()
        {
            return this;
        }
        public IRedisClientListService GetListService()
        {
            return this;
        }
        public IRedisClientSetService GetSetService()
        {
            return this;
        }
        public IRedisClientZSetService GetZSetService()
        {
            return this;
        }
        public IRedisClientLuaScriptService GetTransactionService()
        {
            return this;
        }
        public IRedisClientLuaScriptService GetLuaScriptService()
        {
            return this;
        }
        public IRedisClientHyperLogLogService GetHyperLogLogService()
        {
            return this;
        }
        public IRedisClienPubSubService GetPubSubService()
        {
            return this;
        }
        public IRedisClientCache GetCacheService()
        {
            return this;
        }
        /// <summary>
        /// Later operations build their pools with the new index, so after SelectDb(2) every
        /// following read and write, from any caller, goes to database 2.
        /// </summary>
        public void SelectDb(long id)
        {
            // Only the stored DbId matters afterwards; the client whose Db is set is disposed
            // together with its pool straight away.
            this.DbId = id;
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    client.Db = id;
                }
            }
        }
        /// <summary>
        /// Writes only when the key does not exist yet; it returns false and keeps the old value
        /// when the key is already present.
        /// </summary>
        bool IRedisClientCache.Add<T>(string key, T value)
        {
                using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
                {
                    using ( var client = manager.GetClient() )
                    {
                        return client.Add(key, value);
                    }
                }
        }

        /// <summary>
        /// Same add-if-absent rule with an absolute expiry time, unlike the TimeSpan overload,
        /// which counts from the moment of the call.
        /// </summary>
        bool IRedisClientCache.Add<T>(string key, T value, DateTime expiresAt)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Add(key, value, expiresAt);
                }
            }
        }

        /// <summary>
        /// Same add-if-absent rule; the entry lives for expiresIn from the time it is written.
        /// </summary>
        bool IRedisClientCache.Add<T>(string key, T value, TimeSpan expiresIn)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Add(key, value, expiresIn);
                }
            }
        }

        /// <summary>
        /// Returns the value after decrementing; a missing key counts as 0, so Decrement(key, 3) on
        /// a new key returns -3 and creates the key.
        /// </summary>
        long IRedisClientCache.Decrement(string key, uint amount)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Decrement(key, amount);
                }
            }
        }

        /// <summary>
        /// The key is raw, unlike Get&lt;T&gt;(object); this is the read that RedisCacheProvider
        /// uses, so it returns what the cache Set overloads wrote, or default when the key is
        /// missing.
        /// </summary>
        T IRedisClientCache.Get<T>(string key)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Get<T>(key);
                }
            }
        }

        /// <summary>
        /// Reads all the keys with one client; a key with no stored value still appears in the
        /// result and maps to T's default, which is why RedisCacheProvider filters on null values.
        /// </summary>
        IDictionary<string, T> IRedisClientCache.GetAll<T>(IEnumerable<string> keys)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.GetAll<T>(keys);
                }
            }
        }

        /// <summary>
        /// Returns the value after incrementing: a value of 5 incremented by 2 gives 7, and a
        /// missing key starts from 0.
        /// </summary>
        long IRedisClientCache.Increment(string key, uint amount)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Increment(key, amount);
                }
            }
        }

        /// <summary>
        /// Returns true only when a key was actually deleted.
        /// </summary>
        bool IRedisClientCache.Remove(string key)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Remove(key);
                }
            }
        }

        /// <summary>
        /// RedisCacheProvider.Clear passes the keys it has already filtered by group, so only those
        /// are deleted here.
        /// </summary>
        void IRedisClientCache.RemoveAll(IEnumerable<string> keys)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    client.RemoveAll(keys);
                }
            }
        }

        /// <summary>
        /// The opposite of Add: it writes only when the key already exists and returns false for a
        /// missing key.
        /// </summary>
        bool IRedisClientCache.Replace<T>(string key, T value)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Replace(key, value);
                }
            }
        }

        /// <summary>
        /// Replace-if-present with an absolute expiry.
        /// </summary>
        bool IRedisClientCache.Replace<T>(string key, T value, DateTime expiresAt)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Replace(key, value, expiresAt);
                }
            }
        }

        /// <summary>
        /// Replace-if-present with a relative expiry.
        /// </summary>
        bool IRedisClientCache.Replace<T>(string key, T value, TimeSpan expiresIn)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Replace(key, value, expiresIn);
                }
            }
        }

        /// <summary>
        /// Overwrites any existing value, and the entry gets no expiry.
        /// </summary>
        bool IRedisClientCache.Set<T>(string key, T value)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Set(key, value);
                }
            }
        }

        /// <summary>
        /// The overload RedisCacheProvider calls for Put and PutData; expiresAt is an absolute
        /// time, so a time already past gives an entry that does not stay readable.
        /// </summary>
        bool IRedisClientCache.Set<T>(string key, T value, DateTime expiresAt)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Set(key, value, expiresAt);
                }
            }
        }

        /// <summary>
        /// Relative lifetime counted from the write; for a fixed end time use the DateTime
        /// overload.
        /// </summary>
        bool IRedisClientCache.Set<T>(string key, T value, TimeSpan expiresIn)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.Set(key, value, expiresIn);
                }
            }
        }

        /// <summary>
        /// All values go through one client call, and none of them gets an expiry.
        /// </summary>
        void IRedisClientCache.SetAll<T>(IDictionary<string, T> values)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    client.SetAll(values);
                }
            }
        }

        /// <summary>
        /// Reports the key's remaining lifetime as the client returns it; the cache Set overloads
        /// with a DateTime or TimeSpan are what give a key a lifetime.
        /// </summary>
        TimeSpan? IRedisClientCache.GetTimeToLive(string key)
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    return client.GetTimeToLive( key );
                }
            }
        }
        /// <summary>
        /// Reads every key name first and deletes them in a second step, so keys added between the
        /// two calls survive.
        /// </summary>
        void IRedisClientCache.Clear()
        {
            using ( var manager = new PooledRedisClientManager( Hosts , Hosts , GetConfig(), DbId ) )
            {
                using ( var client = manager.GetClient() )
                {
                    // This removes every key in the selected database, not only keys written
                    // through this cache.
                    client.RemoveAll( client.GetAllKeys() );
                }
            }
        }
        
        public override IMonitorInfo GetMonitorInfo()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// A single shared instance is used, so DbId changes from SelectDb are seen by all callers.
        /// </summary>
        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;
    }
}
