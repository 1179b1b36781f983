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

namespace Torlador.Melbetro.Cache
{
    /// <summary>
    /// 数据库内存表中的分组缓存：模型对象存于模型的表中（会话：memory_session），以组区分，过期的对象不再读出。
    /// </summary>
    public class DBMemoryCacheProvider<T> : BaseService where T : BizObjectBase, Web.Core.ISession, new()
    {
        private readonly IDBSession _dbSession;
        private readonly IMyType<T> _myType;

        public string Group { get; private set; }

        /// <summary>
        /// initial：创建模型的表（已有的表按模型更新）
        /// </summary>
        public DBMemoryCacheProvider(IDBSession dbSession, string group, bool initial = false) : base(false)
        {
            _dbSession = dbSession ?? throw new ArgumentNullException(nameof(dbSession));
            Group = group;
            _myType = MyType.GetType<T>();
            if (initial)
            {
                MyType.InitialTableOrViewAsync(dbSession, _myType.GetTableSchema(false), DBServices.TableExistOperationType.Alter, "").Wait();
            }
        }

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public void Put(T obj)
        {
            obj.Group = Group;
            obj.ModifyTime = DateTime.Now;
            _myType.SaveObject(_dbSession, null, obj, null);
        }

        public T Get(string key)
        {
            var obj = _myType.GetObject(_dbSession, null, p => p.Key == key && p.Group == Group);
            return obj == null || obj.ExpireAt < DateTime.Now ? null : obj;
        }

        public T[] GetList()
        {
            var now = DateTime.Now;
            return _myType.GetObjects(_dbSession, null, p => p.Group == Group && p.ExpireAt > now);
        }

        public void Remove(string key) => _myType.DeleteObjects(_dbSession, null, p => p.Key == key && p.Group == Group);

        public void Clear(string group) => _myType.DeleteObjects(_dbSession, null, p => p.Group == group);
    }
}
