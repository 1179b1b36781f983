using System;
using System.Linq;
using Torlador.Melbetro.Provider;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Redis;

namespace Torlador.Melbetro.Cache
{
    /// <summary>
    /// Represents the redis cache.
    /// </summary>
    public class RedisCacheProvider<T> : BaseCacheProvider<T>, ICacheProvider<ICacheObject>,IService where T :ICacheObject
    {
        /// <summary>
        /// Redis的驱动服务
        /// </summary>
        public IRedisClientCache RedisDriver { get; private set; }
        /// <summary>
        /// Key前缀
        /// </summary>
        public string KeyPrefix { get; private set; }
        /// <summary>
        /// 不显示日志
        /// </summary>
        public override bool HasLog => false;
        /// <summary>
        /// 启用时间自动清理
        /// </summary>
        public override bool HasTimer => true;
        /// <summary>
        /// 逻辑组内可共享
        /// </summary>
        public override CacheScopeType Scope { get; set; } = CacheScopeType.Shared;
        /// <summary>
        /// Initializes a new instance of the <see cref="RedisCacheProvider{T}"/> class.
        /// </summary>
        /// <param name="keyPrefix">缓存前缀</param>
        /// <param name="ability">扩展能力标记</param>
        public RedisCacheProvider(IRedisClientCache redis,string keyPrefix = "TORLADOR_", ExtendAbility ability = ExtendAbility.None) : base(ability)
        {
            // The driver is stored as given; every call in this class goes through it, so it must
            // not be null.
            RedisDriver = redis;
            KeyPrefix = keyPrefix;
        }
        /// <summary>
        /// 获取所有类别数组
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        public override string[] GetAllChannels()
        {
            throw new NotImplementedException(this.GetType().FullName + '.' + nameof(GetAllChannels));
        }
        /// <summary>
        /// Put the specified key and value and expireTime.
        /// </summary>
        /// <param name="objs">key.</param>
        protected override void Put(params T[] objs)
        {
            // Items with a null or empty Group are skipped, so they are never written and nothing
            // reports it.
            foreach ( T item in objs )
            {
                if ( !string.IsNullOrEmpty(item.Group) )
                {
                    // The store key is Group followed by ObjectKey with no separator, so group
                    // "ab" with key "c" and group "a" with key "bc" both map to "abc" and
                    // overwrite each other.
                    RedisDriver.Set<T>(item.Group + item.ObjectKey, item, item.ExpireAt);
                }
            }
        }

        /// <summary>
        /// Put the specified key and value and expireTime.
        /// </summary>
        /// <returns>The put.</returns>
        /// <param name="group">分组.</param>
        /// <param name="key">键名.</param>
        /// <param name="data">值.</param>
        /// <param name="expireAt">过期时间.</param>
        /// <param name="description">说明.</param>
        public override void PutData<TData>(string group, string key, TData data, DateTime expireAt, string description = "")
        {
            // KeyPrefix is not applied here or elsewhere in this class; the key is only group plus
            // key.
            RedisDriver.Set(group + key, new CacheObject(group, key, data, expireAt, description), expireAt);
        }
        /// <summary>
        /// Put the specified key and value and expireTime.
        /// </summary>
        /// <returns>The put.</returns>
        /// <param name="group">分组.</param>
        /// <param name="key">键名.</param>
        /// <param name="data">值.</param>
        /// <param name="timeSpan">过期时长.</param>
        public override void PutData<TData>(string group, string key, TData data, TimeSpan timeSpan, string description = "")
        {
            // The absolute expiry is computed from local time at the moment of the call, so a span
            // of 30 minutes at 10:00 expires at 10:30 local time.
            RedisDriver.Set<CacheObject>(group + key, new CacheObject(group, key, data, timeSpan, description),DateTime.Now.Add(timeSpan));
        }

        /// <summary>
        /// 清除当前类别
        /// </summary>
        public override void Clear(string group)
        {
            // The pattern group plus "*" also matches every group whose name starts with this one,
            // so only the keys whose stored entry has exactly this Group are removed.
            var keys = RedisDriver.GetAll<ICacheObject>(RedisDriver.GetKeys(group + "*").ToArray())
                .Where(kv => kv.Value != null && kv.Value.Group == group)
                .Select(kv => kv.Key)
                .ToArray();
            // Keys are read first and removed in a second call, so entries added between the two
            // calls survive the clear.
            RedisDriver.RemoveAll(keys);
        }

        /// <summary>
        /// 得到数据
        /// </summary>
        /// <returns>The get.</returns>
        /// <param name="group">分组.</param>
        /// <param name="key">键名.</param>
        public override TData GetData<TData>(string group, string key)
        {
            // Entries are read back through the interface type, so the stored serialized form must
            // be readable as ICacheObject.
            var obj = RedisDriver.Get<ICacheObject>(group + key);
            if ( obj is null )
            {
                return default;
            }
            // The false argument is passed straight to GetData; its meaning is defined by
            // ICacheObject.
            return obj.GetData<TData>(false);
        }
        /// <summary>
        /// 查询一个组
        /// </summary>
        /// <returns>The list.</returns>
        /// <param name="group">分组.</param>
        public override T[] GetList(string group)
        {
            // Like Clear, this prefix pattern also picks up groups whose names begin with this
            // group's name, so only entries of exactly this Group are kept.
            var keys = RedisDriver.GetKeys(group + "*").ToArray();

            // Keys that expire between listing and fetching come back without a usable value, so
            // the result can hold default entries.
            return RedisDriver.GetAll<T>(keys).Values.Where(v => v == null || v.Group == group).ToArray();
        }
        /// <summary>
        /// 获取指定缓存内容
        /// </summary>
        ICacheObject[] ICacheProvider<ICacheObject>.GetList(string group)
        {
            return GetList(group).Select(item => (ICacheObject)item).ToArray();
        }
        /// <summary>
        /// Get the specified group and key.
        /// </summary>
        /// <returns>The get.</returns>
        /// <param name="group">分组.</param>
        /// <param name="key">键名.</param>
        public override T Get(string group, string key)
        {
            return RedisDriver.Get<T>(group + key);
        }
        /// <summary>
        /// Get the specified group and key.
        /// </summary>
        /// <returns>The get.</returns>
        /// <param name="group">分组.</param>
        /// <param name="key">键名.</param>
        ICacheObject ICacheProvider<ICacheObject>.Get(string group, string key)
        {
            return (ICacheObject)Get(group, key);
        }
        /// <summary>
        /// Contains the specified group and key.
        /// </summary>
        /// <returns><c>true</c>, if contains was ised, <c>false</c> otherwise.</returns>
        /// <param name="group">分组.</param>
        /// <param name="key">键名.</param>
        public override bool Contains(string group, string key)
        {
            // The key is used as a pattern, so any "*", "?" or "[" inside group or key makes this
            // a wildcard match rather than an exact lookup.
            return RedisDriver.GetKeys(group + key).ToArray().Length != 0;
        }
        /// <summary>
        /// Ises the specified group and key.
        /// </summary>
        /// <param name="group">分组.</param>
        /// <param name="key">键名.</param>
        public override void Remove(string group, string key)
        {
            RedisDriver.Remove(group + key);
        }
        /// <summary>
        /// 删除过期条目
        /// </summary>
        /// <param name="channel">分组名</param>
        /// <param name="now">当前时间</param>
        public override void RemoveExpired(string channel,DateTime now)
        {
            throw new System.NotImplementedException();
        }
        /// <summary>
        /// 获取最早进入先退出的项
        /// </summary>
        /// <param name="channel">组名</param>
        /// <returns></returns>
        public override T GetByFIFO(string channel)
        {
            // The cast requires the driver to also implement IRedisClientListService; any other
            // driver throws InvalidCastException here.
            return ((IRedisClientListService)RedisDriver).PopFromBeginning<T>(channel);
        }
        /// <summary>
        /// 获取最早进入先退出的项
        /// </summary>
        /// <param name="channel">组名</param>
        /// <returns></returns>
        public override TData GetDataByFIFO<TData>(string channel)
        {
            var obj = GetByFIFO(channel);
            // A null result covers both an empty list and a missing list.
            if ( obj is null )
            {
                return default;
            }
            return obj.GetData<TData>(false);
        }
        /// <summary>
        /// 获取最早进入先退出的项
        /// </summary>
        /// <param name="channel">组名</param>
        /// <returns></returns>
        ICacheObject ICacheProvider<ICacheObject>.GetByFIFO(string channel)
        {
            return GetByFIFO(channel);
        }
        /// <summary>
        /// 获取最晚进入先退出的项
        /// </summary>
        /// <param name="channel">组名</param>
        /// <returns></returns>
        public override T GetByLIFO(string channel)
        {
            // Same cast requirement as GetByFIFO; this pops from the tail instead of the head.
            return ((IRedisClientListService)RedisDriver).PopFromEnd<T>(channel);
        }
        /// <summary>
        /// 获取最晚进入先退出的项
        /// </summary>
        /// <param name="channel">组名</param>
        /// <returns></returns>
        public override TData GetDataByLIFO<TData>(string channel)
        {
            var obj = GetByLIFO(channel);
            if ( obj is null )
            {
                return default;
            }
            return obj.GetData<TData>(false);
        }
        /// <summary>
        /// 获取最晚进入先退出的项
        /// </summary>
        /// <param name="channel">组名</param>
        /// <returns></returns>
        ICacheObject ICacheProvider<ICacheObject>.GetByLIFO(string channel)
        {
            return GetByLIFO(channel);
        }

        public override IMonitorInfo GetMonitorInfo()
        {
            throw new System.NotImplementedException();
        }
    }
}
