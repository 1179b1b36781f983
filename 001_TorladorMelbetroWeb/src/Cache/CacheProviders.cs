using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Web;
using System.Web.Caching;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Cache
{
    /// <summary>
    /// 分组缓存（WebApplication 的全局缓存、SessionCacheService 的会话缓存）：对象以键存放到到期时间。
    /// </summary>
    public interface ICacheProvider
    {
        string Group { get; }
        DateTime MaxExpireAt { get; }
        /// <summary>以对象的 Key 存放，到期时间取会话的 ExpireAt（无则 MaxExpireAt）</summary>
        void Put(IXmlNode obj);
        void Put<T>(string key, T value, DateTime expireAt);
        object Get(string key);
        T GetValue<T>(string key);
        void Remove(string key);
        void Clear();
        object[] GetList();
    }

    /// <summary>
    /// 进程内存缓存
    /// </summary>
    public class MemoryCacheProvider : ICacheProvider
    {
        private readonly ConcurrentDictionary<string, Tuple<object, DateTime>> _items = new ConcurrentDictionary<string, Tuple<object, DateTime>>();

        public MemoryCacheProvider(string group)
        {
            Group = group;
        }

        public string Group { get; private set; }

        public DateTime MaxExpireAt => new DateTime(2038, 1, 17, 3, 14, 7);

        public void Put(IXmlNode obj) => Put(obj.Key, obj, ExpireAtOf(obj, MaxExpireAt));

        public void Put<T>(string key, T value, DateTime expireAt) => _items[key] = Tuple.Create((object)value, expireAt);

        public object Get(string key)
        {
            if (_items.TryGetValue(key, out var item))
            {
                if (item.Item2 > DateTime.Now) return item.Item1;
                _items.TryRemove(key, out _);
            }
            return null;
        }

        public T GetValue<T>(string key) => Get(key) is T value ? value : default(T);

        public void Remove(string key) => _items.TryRemove(key, out _);

        public void Clear() => _items.Clear();

        public object[] GetList() => _items.Keys.Select(Get).Where(x => x != null).ToArray();

        internal static DateTime ExpireAtOf(IXmlNode obj, DateTime max) => obj is Web.Core.ISession s ? s.ExpireAt : max;
    }

    /// <summary>
    /// ASP.NET 运行时缓存（HttpRuntime.Cache）中的分组缓存，键为"组:键"，按到期时间绝对过期。
    /// </summary>
    public class HttpRuntimeCacheProvider<T> : ICacheProvider
    {
        public HttpRuntimeCacheProvider(string group)
        {
            Group = group;
        }

        public string Group { get; private set; }

        public DateTime MaxExpireAt => System.Web.Caching.Cache.NoAbsoluteExpiration;

        string Key(string key) => Group + ":" + key;

        public void Put(IXmlNode obj) => Put(obj.Key, obj, MemoryCacheProvider.ExpireAtOf(obj, MaxExpireAt));

        public void Put<TValue>(string key, TValue value, DateTime expireAt) =>
            HttpRuntime.Cache.Insert(Key(key), value, null, expireAt, System.Web.Caching.Cache.NoSlidingExpiration);

        public object Get(string key) => HttpRuntime.Cache.Get(Key(key));

        public TValue GetValue<TValue>(string key) => Get(key) is TValue value ? value : default(TValue);

        public void Remove(string key) => HttpRuntime.Cache.Remove(Key(key));

        public void Clear()
        {
            foreach (var key in Keys()) HttpRuntime.Cache.Remove(key);
        }

        public object[] GetList() => Keys().Select(k => HttpRuntime.Cache.Get(k)).Where(x => x is T).ToArray();

        string[] Keys() => HttpRuntime.Cache.Cast<System.Collections.DictionaryEntry>().Select(e => (string)e.Key).Where(k => k.StartsWith(Group + ":")).ToArray();
    }
}
