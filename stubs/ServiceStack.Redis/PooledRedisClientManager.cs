// Stand-in for ServiceStack.Redis.PooledRedisClientManager: hands out clients over one StackExchange.Redis
// connection to the given hosts, at most as many at once as the config allows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using StackExchange.Redis;

namespace ServiceStack.Redis
{
    public class PooledRedisClientManager : IDisposable
    {
        private readonly ConfigurationOptions _options;
        private readonly long _db;
        private readonly SemaphoreSlim _pool;
        private ConnectionMultiplexer _connection;

        /// <summary>
        /// Hosts are "host", "host:port" or "password@host:port" (an empty password before "@" means none).
        /// </summary>
        public PooledRedisClientManager(IEnumerable<string> readWriteHosts, IEnumerable<string> readOnlyHosts,
            RedisClientManagerConfig config, long initialDb)
        {
            config ??= new RedisClientManagerConfig();
            _db = initialDb;
            _pool = new SemaphoreSlim(Math.Max(1, config.MaxWritePoolSize + config.MaxReadPoolSize));
            _options = new ConfigurationOptions { AllowAdmin = true };
            foreach (var host in readWriteHosts.Concat(readOnlyHosts ?? Enumerable.Empty<string>()).Distinct())
            {
                var at = host.LastIndexOf('@');
                if (at > 0)
                {
                    _options.Password = host.Substring(0, at);
                }
                var endPoint = host.Substring(at + 1);
                _options.EndPoints.Add(endPoint.Contains(':') ? endPoint : endPoint + ":6379");
            }
            if (config.AutoStart)
            {
                Connect();
            }
        }

        private ConnectionMultiplexer Connect()
        {
            if (_connection == null)
            {
                _connection = ConnectionMultiplexer.Connect(_options);
                if (RedisConfig.VerifyMasterConnections
                    && !_connection.GetEndPoints().Select(e => _connection.GetServer(e)).Any(s => s.IsConnected && !s.IsReplica))
                {
                    _connection.Dispose();
                    _connection = null;
                    throw new RedisConnectionException(ConnectionFailureType.UnableToConnect, "no master among the hosts " + string.Join(",", _options.EndPoints));
                }
            }
            return _connection;
        }

        /// <summary>
        /// A client on database initialDb; disposing it gives its place in the pool back.
        /// </summary>
        public IRedisClient GetClient()
        {
            _pool.Wait();
            try
            {
                return new RedisClient(Connect(), _db, () => _pool.Release());
            }
            catch
            {
                _pool.Release();
                throw;
            }
        }

        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
        }
    }
}
