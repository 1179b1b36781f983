/*
 * Provides an in-memory cache of group/key objects on top of Microsoft.Extensions.Caching.Memory.
 * Each object is stored under the group, an underscore, then its lower-cased and trimmed key. It
 * expires absolutely at ExpireAt, or by sliding expiry when TimeSpan is nonzero. A per-group list
 * of normalized keys in _groupKeysList is the only way to enumerate a group, so GetList, Clear and
 * RemoveExpired all start from it and skip keys whose entries are already gone. When the base
 * class enables FIFO or LIFO, Put also records each key in a per-group queue or stack, and
 * GetByFIFO/GetByLIFO pop keys until they reach a live entry, which they then remove. The explicit
 * ICacheProvider<ICacheObject> members forward to the typed methods.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using Torlador.Melbetro.Cache;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Containers;
using Torlador.Melbetro.Log;

namespace Torlador.Melbetro.Provider
{
    /// <summary>
    /// 内存缓存提供者
    /// </summary>
    /// <typeparam name="T">支持缓存的对象类型</typeparam>
    public class MemoryCacheProvider<T> : BaseCacheProvider<T>, ICacheProvider<ICacheObject> where T : IObject, ICacheObject, new()
    {
        #region Attribute
        /// <summary>
        /// 缓存作用域
        /// </summary>
        public override CacheScopeType Scope { get; set; }

        /// <summary>
        /// 是否启用日志功能
        /// </summary>
        public override bool HasLog { get { return false; } }

        /// <summary>
        /// 是否启用定时清除即将过期独享功能
        /// </summary>
        public override bool HasTimer { get { return true; } }
        #endregion

        /// <summary>
        /// 内存缓存
        /// </summary>
        private MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        /// <summary>
        /// 各缓存组内的键值列表
        /// </summary>
        private ConcurrentDictionary<string, List<string>> _groupKeysList = new ConcurrentDictionary<string, List<string>>();

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="ability">扩展功能选项</param>
        public MemoryCacheProvider(ExtendAbility ability = ExtendAbility.None)
            : base(ability)
        {
        }

        #region Interface Implements
        /// <summary>
        /// 根据指定的键值获取对应的缓存对象
        /// </summary>
        /// <param name="group">缓存对象组标识</param>
        /// <param name="key">对象键值</param>
        /// <returns>对应的缓存对象</returns>
        public override T Get(string group, string key)
        {
            // Warnings are logged only when FIFO or LIFO is on and the group already has a queue
            // or stack: a read by key leaves the key there, so a later GetByFIFO/GetByLIFO can
            // still return the same object.
            if (FIFOEnable)
            {
                ConcurrentQueue<string> queue = null;
                if (_queues.ContainsKey(group))
                { queue = _queues[group]; }
                if (queue != null)
                {
                    LogWarn(MetaCodes.CacheNotSuggestionOperation, "GET", "GetByFIFO", "启用队列功能时，Get获取到数据不会自动从队列中移除。");
                }
            }
            if (LIFOEnable)
            {
                ConcurrentStack<string> stack = null;
                if (_stacks.ContainsKey(group))
                { stack = _stacks[group]; }
                if (stack != null)
                {
                    LogWarn(MetaCodes.CacheNotSuggestionOperation, "GET", "GetByLIFO", "启用堆栈功能时，Get获取到数据不会自动从堆栈中移除。");
                }
            }
            // Internal callers such as GetList and GetByFIFO call _Get directly, so they do the
            // lookup without these warnings.
            return _Get(group, key);
        }

        /// <summary>
        /// _Get
        /// </summary>
        /// <param name="group"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        T _Get(string group, string key)
        {
            // IsNullOrWhiteSpace already covers null and empty, so a group or key that is null, ""
            // or only spaces throws ArgumentNullException.
            if (string.IsNullOrWhiteSpace(group) || string.IsNullOrEmpty(group))
            {
                throw new ArgumentNullException("group", "MemoryCacheProvider的Get方法参数不允许为空");
            }
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "MemoryCacheProvider的Get方法参数不允许为空");
            }

            // The group is used as given but the key is normalized, so "A" and "a" are different
            // groups while " Foo " and "foo" are the same key; group "orders" with key " Abc " is
            // looked up as "orders_abc".
            T t = _cache.Get<T>(group + "_" + key.ToLower().Trim());
            if (t != null)
            {
                // For a sliding object each read moves ExpireAt to now plus TimeSpan; a 10-minute
                // TimeSpan read at 12:00 gives an ExpireAt of 12:10, which is also written to the
                // debug log.
                if (t.TimeSpan != TimeSpan.Zero)
                {
                    t.ExpireAt = DateTime.Now.Add(t.TimeSpan);

                    _cache.Set<T>(key, t, new MemoryCacheEntryOptions().SetAbsoluteExpiration(t.ExpireAt));
                    ServicesContainer.GetService<ILogService>().Debug(MetaCodes.Debug_CacheManage, string.Format("延时缓存数据({0}),有效时间至：{1}。", key, t.ExpireAt.ToString("yyyy-MM-dd HH:mm:ss")));
                }
            }

            return t;
        }

        /// <summary>
        /// 根据指定的键值获取对应对象的实例数据（本方法适用于HasBinder模块情况）
        /// </summary>
        /// <typeparam name="TData">解析数据绑定数据类型</typeparam>
        /// <param name="group">缓存对象组标识</param>
        /// <param name="key">对象键值</param>
        /// <returns>对应对象的数据</returns>
        public override TData GetData<TData>(string group, string key)
        {
            // Only null or empty arguments are rejected here; whitespace-only values pass this
            // check and are then rejected inside _Get.
            if (string.IsNullOrEmpty(group))
            {
                throw new ArgumentNullException("group", "MemoryCacheProvider方法参数");
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "MemoryCacheProvider方法参数");
            }

            // The lookup goes through the public Get, so the FIFO/LIFO warnings and the sliding
            // refresh apply; a miss returns default(TData), e.g. null for a class or 0 for int.
            T t = Get(group, key);
            if (t != null)
            {
                return t.GetData<TData>(false);
            }
            return default(TData);
        }

        /// <summary>
        /// 获取全部的频道名称
        /// </summary>
        /// <returns></returns>
        public override string[] GetAllChannels()
        {
            // The channels are the groups that were ever put into; Clear empties a group's key
            // list but leaves the group listed here.
            return _groupKeysList.Keys.ToArray();
        }
        /// <summary>
        /// 根据指定的缓存组获取对应缓存组内对象的列表
        /// </summary>
        /// <param name="group">缓存对象组标识</param>
        /// <returns>对应缓存组内对象的列表</returns>
        public override T[] GetList(string group)
        {
            if (string.IsNullOrWhiteSpace(group) || string.IsNullOrEmpty(group))
            {
                throw new ArgumentNullException("group", "HttpRuntimeCacheService的GetList方法参数");
            }

            List<T> ts = new List<T>();
            List<string> listkeys = null;
            // A group that was never put into has no key list, so the result is an empty array
            // rather than an exception.
            if (_groupKeysList.TryGetValue(group, out listkeys))
            {
                // a copy taken under the lock Put takes, so a Put on the same group meanwhile does not break the loop
                string[] keys;
                lock (listkeys) { keys = listkeys.ToArray(); }
                foreach (var key in keys)
                {
                    // Keys whose entries have expired or been removed return null and are skipped,
                    // so the result can be shorter than the key list, which is not pruned here.
                    T t = _Get(group, key);
                    if (t != null)
                    {
                        ts.Add(t);
                    }
                }
            }
            return ts.ToArray();
        }

        /// <summary>
        /// 放置（更新）一条缓存消息
        /// </summary>
        /// <typeparam name="TData">数据类型</typeparam>
        /// <param name="group">缓存的组标识</param>
        /// <param name="key">键值</param>
        /// <param name="data">数据模型对象</param>
        /// <param name="expireAt">有效时间</param>
        /// <param name="description">描述信息</param>
        public override void PutData<TData>(string group, string key, TData data, DateTime expireAt, string description = "")
        {
            // Builds a fresh T that carries the group, description, data and an absolute ExpireAt,
            // then stores it through Put; the key is kept as given and only normalized inside Put.
            T t = new T() { ObjectKey = key, ExpireAt = expireAt };
            t.Group = group;
            t.Description = description;
            t.SetData(data);
            Put(t);
        }

        /// <summary>
        /// 放置（更新）一条缓存消息
        /// </summary>
        /// <typeparam name="TData">数据类型</typeparam>
        /// <param name="group">缓存的频道</param>
        /// <param name="key">键值</param>
        /// <param name="data">数据模型类型</param>
        /// <param name="timeSpan">有效时长</param>
        /// <param name="description">描述信息</param>
        public override void PutData<TData>(string group, string key, TData data, TimeSpan timeSpan, string description = "")
        {
            // A nonzero timeSpan makes Put choose sliding expiry; with TimeSpan.Zero, Put falls
            // back to absolute expiry on ExpireAt, which this overload does not set.
            T t = new T() { ObjectKey = key, TimeSpan = timeSpan };
            t.Group = group;
            t.Description = description;
            t.SetData(data);
            Put(t);
        }

        /// <summary>
        /// 重写父类的Put虚方法，加入标准化流程
        /// </summary>
        /// <param name="objs">缓存列表对象</param>
        protected override void Put(params T[] objs)
        {
            foreach (var obj in objs)
            {
                // Objects with a null or empty Group are skipped without storing anything.
                if (!string.IsNullOrEmpty(obj.Group))
                {
                    // Uses the same composite form as _Get, so a put under key " Abc " is found by
                    // a Get for "abc".
                    string key = obj.Group + "_" + obj.ObjectKey.ToLower().Trim();

                    if (_cache.Get(key) == null)
                    {
                        _cache.CreateEntry(key);
                    }
                    // A zero TimeSpan means absolute expiry at ExpireAt; otherwise the entry
                    // slides, e.g. with 5 minutes it stays alive as long as it is read within 5
                    // minutes of the last access.
                    if (obj.TimeSpan == TimeSpan.Zero)
                    {
                        _cache.Set<T>(key, obj, new MemoryCacheEntryOptions().SetAbsoluteExpiration(obj.ExpireAt));
                    }
                    else
                    {
                        _cache.Set<T>(key, obj, new MemoryCacheEntryOptions().SetSlidingExpiration(obj.TimeSpan));
                    }

                    // GetOrAdd creates the group's key list on the first put; the List argument is
                    // allocated on every call but is stored only the first time.
                    var listkeys = _groupKeysList.GetOrAdd(obj.Group, new List<string>());
                    // Key list holds the normalized key so re-putting the same key does not
                    // duplicate it.
                    // Locked: two threads putting the same key at once would both miss it and list it twice.
                    lock (listkeys)
                    {
                        if (!listkeys.Contains(obj.ObjectKey.ToLower().Trim()))
                            listkeys.Add(obj.ObjectKey.ToLower().Trim());
                    }

                    // The queue holds the raw ObjectKey and gets a new entry on every Put, so
                    // putting the same key twice queues it twice; _Get normalizes the key when it
                    // is dequeued.
                    if (FIFOEnable)
                    {
                        ConcurrentQueue<string> queue = null;
                        if (_queues.ContainsKey(obj.Group))
                        { queue = _queues[obj.Group]; }
                        else
                        {
                            queue = new ConcurrentQueue<string>();
                            _queues.TryAdd(obj.Group, queue);
                        }
                        queue?.Enqueue(obj.ObjectKey);
                    }
                    // Same as the FIFO branch, but the raw key is pushed onto the group's stack so
                    // the newest put is popped first.
                    if (LIFOEnable)
                    {
                        ConcurrentStack<string> stack = null;
                        if (_stacks.ContainsKey(obj.Group))
                        { stack = _stacks[obj.Group]; }
                        else
                        {
                            stack = new ConcurrentStack<string>();
                            _stacks.TryAdd(obj.Group, stack);
                        }
                        stack?.Push(obj.ObjectKey);
                    }
                }
            }
        }

        /// <summary>
        /// 判断是否包含某一缓存组内某一键值的对象
        /// </summary>
        /// <param name="group">缓存对象组</param>
        /// <param name="key">缓存键值</param>
        /// <returns>包含返回True，否则返回False</returns>
        public override bool Contains(string group, string key)
        {
            if (string.IsNullOrWhiteSpace(group) || string.IsNullOrEmpty(group))
            {
                throw new ArgumentNullException("group", "HttpRuntimeCacheService的Contains方法参数");
            }
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "HttpRuntimeCacheService的Contains方法参数");
            }

            // Contains goes through Get, so a hit on a sliding object also extends its ExpireAt
            // and may log the FIFO/LIFO warnings.
            return this.Get(group, key) != null;
        }

        /// <summary>
        /// 根据指定的缓存组和键值移除对应的缓存对象
        /// </summary>
        /// <param name="group">缓存对象组</param>
        /// <param name="key">缓存对象莫标识</param>
        public override void Remove(string group, string key)
        {
            if (string.IsNullOrWhiteSpace(group) || string.IsNullOrEmpty(group))
            {
                throw new ArgumentNullException("group", "HttpRuntimeCacheService的Remove方法参数");
            }
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "HttpRuntimeCacheService的Remove方法参数");
            }

            // Looking the object up first makes a missing or expired key a no-op, with no removal
            // callback.
            T t = _cache.Get<T>(group + "_" + key.ToLower().Trim());
            if (t != null)
            {
                Remove(group, t);
            }
        }

        /// <summary>
        /// 移除一个对象（重写方法，加入标准化过程）
        /// </summary>
        /// <param name="group">缓存对象组标识</param>
        /// <param name="obj">移除的对象</param>
        private void Remove(string group, T obj)
        {
            // Rebuilds the composite key from obj.ObjectKey, reads the object just before removing
            // it, and passes that object to OnRemoveCallBack for logging; the key stays in the
            // group list and in any queue or stack, where later lookups return null and skip it.
            string key = group + "_" + obj.ObjectKey.ToLower().Trim();
            T t = _cache.Get<T>(key);
            _cache.Remove(key);
            OnRemoveCallBack(t.ObjectKey, t, "被移除");
        }

        /// <summary>
        /// 清理指定缓存组内的已经过期的缓存对象
        /// </summary>
        /// <param name="channel">需要移除的缓存对象组</param>
        /// <param name="now"></param>
        public override void RemoveExpired(string channel, DateTime now)
        {
            // Only live objects from GetList are checked; ToArray fixes the set before any
            // removal, and an object whose ExpireAt is 11:59 is removed when now is 12:00.
            foreach (var t in this.GetList(channel).Where(p => p.ExpireAt < now).ToArray())
            {
                this.Remove(channel, t);
            }
        }

        /// <summary>
        /// 清楚对应组内的对象
        /// </summary>
        /// <param name="group">缓存组</param>
        public override void Clear(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                throw new ArgumentNullException("group", "在MemoryCacheProvider.Clear中");
            }

            // Only objects still alive are found and removed; keys left in the group's FIFO queue
            // or LIFO stack then resolve to null and are skipped when popped.
            var keys = GetList(group);
            LogDebug(MetaCodes.Debug_CacheManage, "清除缓存组(" + group + "):" + keys.Length + "个对象");

            foreach (var obj in keys)
            {
                string key = obj.Group + "_" + obj.ObjectKey.ToLower().Trim();
                if (_cache.Get(key) != null)
                {
                    _cache.Remove(key);
                }
            }
            if (_groupKeysList.ContainsKey(group))
            {
                // The list is replaced instead of removing the dictionary entry, so the group
                // still appears in GetAllChannels.
                _groupKeysList[group] = new List<string>();
            }
        }

        /// <summary>
        /// 移除缓存对象时执行的方法
        /// </summary>
        /// <param name="key">键值</param>
        /// <param name="value">缓存的对象</param>
        /// <param name="reason">原因</param>

        private void OnRemoveCallBack(string key, T value, string reason)
        {
            // Writes an info log with the group, key, reason, the current time and ExpireAt, both
            // times formatted as yyyy-MM-dd HH:mm:ss.
            T obj = value;
            LogInfo(MetaCodes.Info_CacheManage, string.Format("清除缓存组（{0}）对象({1})，原因：{2}（清除时间：{3}，有效时间至：{4}）。", obj.Group, key, reason, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), obj.ExpireAt.ToString("yyyy-MM-dd HH:mm:ss")));
        }
        #endregion
        #region 扩展功能

        /// <summary>
        /// 存储缓存对象的消息队列
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentQueue<string>> _queues = new ConcurrentDictionary<string, ConcurrentQueue<string>>();
        /// <summary>
        /// FIFO
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public override T GetByFIFO(string channel)
        {
            // When FIFO is disabled, an error is logged and default(T) is returned instead of
            // throwing.
            if (!FIFOEnable)
            {
                LogError(MetaCodes.CacheFIFODisable, GetType().FullName);
                return default(T);
            }
            if (!_queues.ContainsKey(channel))
            { return default(T); }
            // _queues is static, so every MemoryCacheProvider with the same T shares one queue per
            // channel.
            var queue = _queues[channel];
            string key = ""; T value = default(T);
            // Keys are dequeued until one maps to a live object, and empty or stale keys are
            // consumed on the way; with a queue of [a, b] where a has expired, a is dropped and b
            // is returned.
            while (queue.TryDequeue(out key))
            {
                if (string.IsNullOrEmpty(key)) { continue; }
                value = _Get(channel, key);
                if (value != null)
                { break; }
            }
            //移除
            if (value != null)
            {
                // Removing the found object makes a FIFO read consume it; a duplicate queued key
                // for the same object later resolves to null and is skipped.
                Remove(channel, value);
            }
            return value;
        }

        /// <summary>
        /// FIFO获取的数据
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <param name="channel"></param>
        /// <returns></returns>
        public override TData GetDataByFIFO<TData>(string channel)
        {
            // A null result, whether from an empty channel or disabled FIFO, becomes
            // default(TData).
            var obj = GetByFIFO(channel);
            if (obj == null) { return default; }
            return obj.GetData<TData>();
        }

        /// <summary>
        /// LIFO栈功能存储结构
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentStack<string>> _stacks = new ConcurrentDictionary<string, ConcurrentStack<string>>();

        /// <summary>
        /// 以LIFO模式获取一个缓存对象
        /// </summary>
        /// <param name="channel">缓存对象组名称</param>
        /// <returns>一个缓存对象</returns>
        public override T GetByLIFO(string channel)
        {
            // As with FIFO, disabled LIFO logs an error and returns default(T).
            if (!LIFOEnable)
            {
                LogError(MetaCodes.CacheLIFODisable, GetType().FullName);
                return default(T);
            }
            if (!_stacks.ContainsKey(channel))
            { return default(T); }
            // _stacks is static as well, and popping returns the newest key first: after putting a
            // then b, GetByLIFO returns b and removes it.
            var stack = _stacks[channel];
            string key = ""; T value = default(T);
            // Stale or empty keys are popped and discarded until a live object is found or the
            // stack is empty.
            while (stack.TryPop(out key))
            {
                if (string.IsNullOrEmpty(key)) { continue; }
                value = _Get(channel, key);
                if (value != null)
                { break; }
            }
            //移除
            if (value != null)
            {
                Remove(channel, value);
            }
            return value;
        }

        /// <summary>
        /// LIFO获取的数据
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <param name="channel"></param>
        /// <returns></returns>
        public override TData GetDataByLIFO<TData>(string channel)
        {
            // A null result, whether from an empty channel or disabled LIFO, becomes
            // default(TData).
            var obj = GetByLIFO(channel);
            if (obj == null) { return default; }
            return obj.GetData<TData>();
        }

        /// <summary>
        /// 获取缓存组内对象的列表
        /// </summary>
        /// <param name="group">缓存对象组名称</param>
        /// <returns>缓存组内对象的列表</returns>
        ICacheObject[] ICacheProvider<ICacheObject>.GetList(string group)
        {
            // Each item is cast to ICacheObject, and the generic constraint T : ICacheObject means
            // the cast cannot fail.
            return GetList(group).Select(item => (ICacheObject)item).ToArray();
        }

        /// <summary>
        /// 获取一个缓存对象
        /// </summary>
        /// <param name="group">缓存对象组名称</param>
        /// <param name="key">缓存对象键值</param>
        /// <returns>对应的缓存对象</returns>
        ICacheObject ICacheProvider<ICacheObject>.Get(string group, string key)
        {
            // Forwards to the public Get, so the sliding refresh and FIFO/LIFO warnings also apply
            // through the interface.
            return Get(group, key);
        }

        /// <summary>
        /// 获取一个缓存对象
        /// </summary>
        /// <param name="channel">缓存对象组名称</param>
        /// <returns>一个缓存对象</returns>
        ICacheObject ICacheProvider<ICacheObject>.GetByFIFO(string channel)
        {
            // Through the interface this still removes the returned object from the cache, just
            // like the typed GetByFIFO.
            return GetByFIFO(channel);
        }

        /// <summary>
        /// 获取一个缓存对象
        /// </summary>
        /// <param name="channel">缓存对象组名称</param>
        /// <returns>一个缓存对象</returns>
        ICacheObject ICacheProvider<ICacheObject>.GetByLIFO(string channel)
        {
            // Through the interface this still removes the returned object from the cache, just
            // like the typed GetByLIFO.
            return GetByLIFO(channel);
        }
        #endregion
    }
}
