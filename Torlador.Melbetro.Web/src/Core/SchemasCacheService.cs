using System;
using System.Collections.Concurrent;

namespace Torlador.Melbetro.Web.Core
{
    /// <summary>
    /// 模型与枚举描述的缓存（SchemasContainer）
    /// </summary>
    public interface ISchemaCacheServcie : IService
    {
        Type CacheProvider { get; }
        bool ContainsKey(string key);
        JsonObject Get(string key);
        void Add(string key, JsonObject value);
        void Clear();
    }

    /// <summary>
    /// 进程内的模型描述缓存
    /// </summary>
    public class SchemasCacheService : BaseService, ISchemaCacheServcie
    {
        private readonly ConcurrentDictionary<string, JsonObject> _items = new ConcurrentDictionary<string, JsonObject>();

        public SchemasCacheService() : base(false) { }

        public override ServiceLifeScope LifeScope => ServiceLifeScope.Sington;

        public override IMonitorInfo GetMonitorInfo() => new MonitorInfo(this);

        public Type CacheProvider => _items.GetType();

        public bool ContainsKey(string key) => _items.ContainsKey(key);

        public JsonObject Get(string key) => _items.TryGetValue(key, out var value) ? value : null;

        public void Add(string key, JsonObject value) => _items[key] = value;

        public void Clear() => _items.Clear();
    }
}
