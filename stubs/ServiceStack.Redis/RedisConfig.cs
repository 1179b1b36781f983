// Stand-in for ServiceStack.Redis.RedisConfig: the process-wide settings of the Redis clients.
namespace ServiceStack.Redis
{
    public static class RedisConfig
    {
        /// <summary>
        /// When true, a manager connects only if a host answers as a master (primary); when false, replicas are
        /// taken as well.
        /// </summary>
        public static bool VerifyMasterConnections { get; set; } = true;
    }
}
