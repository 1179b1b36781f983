// Stand-in for ServiceStack.Redis.RedisClient: the work of IRedisClient done with StackExchange.Redis.
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack.Redis.Generic;
using StackExchange.Redis;

namespace ServiceStack.Redis
{
    public class RedisClient : IRedisClient
    {
        private readonly ConnectionMultiplexer _connection;
        private Action _release;
        private long _db;

        internal RedisClient(ConnectionMultiplexer connection, long db, Action release)
        {
            _connection = connection;
            _db = db;
            _release = release;
            Database = connection.GetDatabase((int)db);
        }

        internal IDatabase Database { get; private set; }

        public long Db
        {
            get => _db;
            set
            {
                _db = value;
                Database = _connection.GetDatabase((int)value);
            }
        }

        /// <summary>The server that takes writes (the first primary among the hosts).</summary>
        private IServer Server
        {
            get
            {
                var servers = _connection.GetEndPoints().Select(e => _connection.GetServer(e)).ToArray();
                return servers.FirstOrDefault(s => s.IsConnected && !s.IsReplica) ?? servers.First();
            }
        }

        public IRedisTypedClient<T> As<T>() => new RedisTypedClient<T>(this);

        public string UrnKey<T>(T value) => RedisTypedClient<T>.UrnKeyOf(value);

        public void SetValue(string key, string value) => Database.StringSet(key, value);

        public void SetValue(string key, string value, TimeSpan expireIn) => Database.StringSet(key, value, expireIn);

        public string GetValue(string key) => Database.StringGet(key);

        public List<string> GetKeysByPattern(string pattern)
            => Server.Keys((int)_db, pattern).Select(k => (string)k).ToList();

        public List<string> GetAllKeys() => GetKeysByPattern("*");

        public void FlushAll() => Server.FlushAllDatabases();

        public void Save() => Server.Save(SaveType.ForegroundSave);

        public void SaveAsync() => Server.Save(SaveType.BackgroundSave);

        public bool Add<T>(string key, T value) => Store(key, value, null, When.NotExists);

        public bool Add<T>(string key, T value, DateTime expiresAt) => Store(key, value, Until(expiresAt), When.NotExists);

        public bool Add<T>(string key, T value, TimeSpan expiresIn) => Store(key, value, expiresIn, When.NotExists);

        public bool Set<T>(string key, T value) => Store(key, value, null, When.Always);

        public bool Set<T>(string key, T value, DateTime expiresAt) => Store(key, value, Until(expiresAt), When.Always);

        public bool Set<T>(string key, T value, TimeSpan expiresIn) => Store(key, value, expiresIn, When.Always);

        public bool Replace<T>(string key, T value) => Store(key, value, null, When.Exists);

        public bool Replace<T>(string key, T value, DateTime expiresAt) => Store(key, value, Until(expiresAt), When.Exists);

        public bool Replace<T>(string key, T value, TimeSpan expiresIn) => Store(key, value, expiresIn, When.Exists);

        private bool Store<T>(string key, T value, TimeSpan? expiry, When when)
            => Database.StringSet(key, JsonValue.Write(value), expiry, when);

        /// <summary>
        /// The time left until expiresAt; one already past keeps the value for a millisecond, so it is gone at once.
        /// </summary>
        private static TimeSpan Until(DateTime expiresAt)
        {
            var left = expiresAt.ToUniversalTime() - DateTime.UtcNow;
            return left > TimeSpan.Zero ? left : TimeSpan.FromMilliseconds(1);
        }

        public T Get<T>(string key) => JsonValue.Read<T>(Database.StringGet(key));

        public IDictionary<string, T> GetAll<T>(IEnumerable<string> keys)
        {
            var names = keys.ToArray();
            var values = names.Length == 0 ? new RedisValue[0] : Database.StringGet(names.Select(k => (RedisKey)k).ToArray());
            var result = new Dictionary<string, T>();
            for (var i = 0; i < names.Length; i++)
            {
                result[names[i]] = JsonValue.Read<T>(values[i]);
            }
            return result;
        }

        public void SetAll<T>(IDictionary<string, T> values)
        {
            if (values.Count != 0)
            {
                Database.StringSet(values.Select(p => new KeyValuePair<RedisKey, RedisValue>(p.Key, JsonValue.Write(p.Value))).ToArray());
            }
        }

        public bool Remove(string key) => Database.KeyDelete(key);

        public void RemoveAll(IEnumerable<string> keys)
        {
            var names = keys.Select(k => (RedisKey)k).ToArray();
            if (names.Length != 0)
            {
                Database.KeyDelete(names);
            }
        }

        public long Increment(string key, uint amount) => Database.StringIncrement(key, amount);

        public long Decrement(string key, uint amount) => Database.StringDecrement(key, amount);

        public TimeSpan? GetTimeToLive(string key) => Database.KeyTimeToLive(key);

        public void Dispose()
        {
            _release?.Invoke();
            _release = null;
        }
    }
}
