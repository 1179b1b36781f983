/*
 * Implements the group list cache as a singleton service that returns no monitor info. Write
 * pushes all objects to the beginning of the list named KeyPrefix + groupId. Read passes that same
 * name to GetKeys as a pattern, then pops from the end of each matching list, collecting results
 * until count items are gathered across all keys.
 */
using System;
using System.Collections.Generic;
using ServiceStack.Redis;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Redis
{
    using Exception = System.Exception;
    public class RedisListCacheService<T> : BaseService, IRedisListCacheService<T>
    {
        public IRedisClientListService RedisListCache { get; private set; }

        public string KeyPrefix { get; private set; }

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Singleton;

        public override IMonitorInfo GetMonitorInfo() => null;

        public RedisListCacheService(IRedisClientListService redis, string keyPrefix = "TORLADOR_OBJ_") : base(false)
        {
            RedisListCache = redis;
            KeyPrefix = keyPrefix;
        }

        /// <summary>
        /// Also records User and SessionId, which are properties inherited from BaseService.
        /// </summary>
        public RedisListCacheService(IRedisClientListService redis, string keyPrefix,string user,string sessionId) : base(false)
        {
            RedisListCache = redis;
            KeyPrefix = keyPrefix;
            User = user;
            SessionId = sessionId;
        }

        public void Write(string groupId, params T[] objs)
        {
            RedisListCache.PushToBeginning(KeyPrefix + groupId, objs);
        }

        public T[] Read(string groupId, int count)
        {
            List<T> listCache = new List<T>();
            var redis = RedisListCache;
            // The total stays capped at count across all matching keys, so later keys may be left
            // untouched.
            foreach (string Keys in redis.GetKeys(KeyPrefix + groupId))
            {
                T oResult = listCache.Count < count ? redis.PopFromEnd<T>(Keys) : default;
                // Stops on a null pop result or once count is reached; with a count of 0 or less,
                // nothing is popped.
                while (oResult!=null&&listCache.Count< count)
                {
                    listCache.Add(oResult);
                    try
                    {
                        oResult = listCache.Count < count ? redis.PopFromEnd<T>(Keys) : default;
                    }
                    catch (Exception)
                    {

                    }
                }
               
            }

            return listCache.ToArray();
        }
    }
}
