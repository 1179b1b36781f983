// Stand-in for ServiceStack.Redis.RedisClientManagerConfig: the settings of a PooledRedisClientManager.
namespace ServiceStack.Redis
{
    public class RedisClientManagerConfig
    {
        /// <summary>
        /// Clients handed out at once for writing; GetClient waits while that many are in use.
        /// </summary>
        public int MaxWritePoolSize { get; set; } = 10;

        /// <summary>
        /// Clients for reading; this stand-in hands out read-write clients only, so the two sizes add up.
        /// </summary>
        public int MaxReadPoolSize { get; set; } = 10;

        /// <summary>
        /// Connect when the manager is made; otherwise at the first GetClient.
        /// </summary>
        public bool AutoStart { get; set; } = true;
    }
}
